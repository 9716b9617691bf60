/*
 * Keeps one phone number in the several spellings used for database lookups: as received, with the
 * country code in plus form, with it in double-zero form, and without a prefix. Both constructors
 * derive the two international forms from the prefix, and the second one also stores a switchboard
 * prefix. Every property can be overwritten later without the others being updated.
 */
using System;

namespace CTI
{
    public class PhoneNumber
    {
        private string m_phoneNumberRAW = string.Empty;
        private string m_phoneNumberInt = string.Empty;
        private string m_phoneNumberIntPlus = string.Empty;
        private string m_phoneNumber = string.Empty;
        private string m_internationalPrefix = string.Empty;
        private string m_switchBoardPrefix = string.Empty;

        public string RAW
        {
            get { return m_phoneNumberRAW; }
            set { m_phoneNumberRAW = value; }
        }

        public string InternationalZero
        {
            get { return m_phoneNumberInt; }
            set { m_phoneNumberInt = value; }
        }

        public string InternationalPlus
        {
            get { return m_phoneNumberIntPlus; }
            set { m_phoneNumberIntPlus = value; }
        }

        public string WithoutPrefix
        {
            get { return m_phoneNumber; }
            set { m_phoneNumber = value; }
        }

        public string InternationalPrefix
        {
            get { return m_internationalPrefix; }
            set { m_internationalPrefix = value; }
        }

        public string SwitchBoardPrefix
        {
            get { return m_switchBoardPrefix; }
            set { m_switchBoardPrefix = value; }
        }


        /// <summary>
        /// RAW 123456 with prefix +421 gives InternationalPlus +421123456 and InternationalZero
        /// 00421123456, and prefix 00421 gives the same two values. A prefix that starts with
        /// neither + nor 00, including an empty one, leaves both international forms empty. A null
        /// prefix throws on StartsWith.
        /// </summary>
        public PhoneNumber(string RAWNumber, string InternationalPrefix)
        {
            m_phoneNumberRAW = RAWNumber;
            // WithoutPrefix starts as the raw number, unchanged; nothing is stripped from it.
            m_phoneNumber = RAWNumber;
            if (InternationalPrefix.StartsWith("+"))
            {
                m_phoneNumberIntPlus = InternationalPrefix + RAWNumber;
                m_phoneNumberInt = InternationalPrefix.Replace("+", "00") + RAWNumber;
            }
            if (InternationalPrefix.StartsWith("00"))
            {
                m_phoneNumberIntPlus = InternationalPrefix.Replace("00", "+") + RAWNumber;
                m_phoneNumberInt = InternationalPrefix + RAWNumber;
            }
            m_internationalPrefix = InternationalPrefix;
        }

        public PhoneNumber(string RAWNumber, string InternationalPrefix, string SwitchBoardPrefix)
        {
            // Same derivation as the two-argument constructor. The switchboard prefix is only
            // stored and isn't added to any of the number forms.
            m_phoneNumberRAW = RAWNumber;
            m_phoneNumber = RAWNumber;
            if (InternationalPrefix.StartsWith("+"))
            {
                m_phoneNumberIntPlus = InternationalPrefix + RAWNumber;
                m_phoneNumberInt = InternationalPrefix.Replace("+", "00") + RAWNumber;
            }
            if (InternationalPrefix.StartsWith("00"))
            {
                m_phoneNumberIntPlus = InternationalPrefix.Replace("00", "+") + RAWNumber;
                m_phoneNumberInt = InternationalPrefix + RAWNumber;
            }
            m_internationalPrefix = InternationalPrefix;
            m_switchBoardPrefix = SwitchBoardPrefix;
        }
    }
}
