/*
 * Holds one caller's name, postal address and PhoneNumber. Every constructor builds the
 * PhoneNumber from the raw number and international prefix, and one overload also passes a
 * switchboard prefix. The address fields start as empty strings until a constructor or setter
 * fills them.
 */
using System;

namespace CTI
{
    public class Caller
    {
        /// <summary>
        /// new Guid() does not generate a unique value, and no constructor assigns Id, so it keeps
        /// this default until the setter is used.
        /// </summary>
        private Guid m_id = new Guid();
        private string m_name = string.Empty;
        private string m_street = string.Empty;
        private string m_city = string.Empty;
        private string m_zipCode = string.Empty;
        private string m_country = string.Empty;
        /// <summary>
        /// Every constructor assigns this, so it is non-null after construction unless the property
        /// is later set to null.
        /// </summary>
        private PhoneNumber m_phoneNumber;

        public Guid Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public PhoneNumber PhoneNumber
        {
            get { return m_phoneNumber; }
            set { m_phoneNumber = value; }
        }

        public string Street
        {
            get { return m_street; }
            set { m_street = value; }
        }

        public string City
        {
            get { return m_city; }
            set { m_city = value; }
        }

        public string ZipCode
        {
            get { return m_zipCode; }
            set { m_zipCode = value; }
        }

        public string Country
        {
            get { return m_country; }
            set { m_country = value; }
        }

        public Caller(string phoneNumberRaw, string internationalPrefix)
        {
            m_phoneNumber = new PhoneNumber(phoneNumberRaw, internationalPrefix);
        }

        public Caller(string phoneNumberRaw, string internationalPrefix, string name)
        {
            m_phoneNumber = new PhoneNumber(phoneNumberRaw, internationalPrefix);
            m_name = name;
        }

        /// <summary>
        /// Only this overload passes switchBoardPrefix into PhoneNumber's three-argument
        /// constructor.
        /// </summary>
        public Caller(string phoneNumberRaw, string internationalPrefix, string name, string switchBoardPrefix)
        {
            m_phoneNumber = new PhoneNumber(phoneNumberRaw, internationalPrefix, switchBoardPrefix);
            m_name = name;
        }

        /// <summary>
        /// The parameter order puts country before zipCode, which differs from the field order, so
        /// positional calls must follow it.
        /// </summary>
        public Caller(string phoneNumberRaw, string internationalPrefix, string name, string street, string city, string country, string zipCode)
        {
            m_phoneNumber = new PhoneNumber(phoneNumberRaw, internationalPrefix);
            m_name = name;
            m_street = street;
            m_city = city;
            m_country = country;
            m_zipCode = zipCode;
        }
    }
}
