/*
 * Holds the state of one phone call: the far party as a Caller, the direction, type and call
 * state, and the list of contacts that own the number. A call is usually built from a raw number
 * and a prefix. FindCallersInDB then fills the contact list from the store the license selects and
 * sets NumberState. After that, GetFirstCaller returns the first match, or null when there is
 * none.
 */
using System;
using System.Collections.Generic;

namespace CTI
{
    public class Call
    {
        #region MEMBERS

        private CallTypeEnum m_callType;
        private CallStateEnum m_callState;
        private Caller m_caller;
        private Caller m_called;
        /// <summary>
        /// Null until FindCallersInDB runs. After it, this holds the list returned by CRMdata,
        /// which may be empty.
        /// </summary>
        private List<Caller> m_knowCallers;
        private PhoneNumberState m_numberState;
        private CallDirectionEnum m_direction;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Get/Set Call Type
        /// </summary>
        public CallTypeEnum CallType
        {
            get { return m_callType; }
            set { m_callType = value; }
        }
        /// <summary>
        /// Get/Set Call State
        /// </summary>
        public CallStateEnum CallState
        {
            get { return m_callState; }
            set { m_callState = value; }
        }
        /// <summary>
        /// Get/Set Caller
        /// </summary>
        public Caller CallCaller
        {
            get { return m_caller; }
            set { m_caller = value; }
        }
        /// <summary>
        /// Get/Set Called
        /// </summary>
        public Caller CallCalled
        {
            get { return m_called; }
            set { m_called = value; }
        }
        /// <summary>
        /// Get all known callers
        /// </summary>
        public List<Caller> KnowCallers
        {
            get { return m_knowCallers; }
        }
        /// <summary>
        /// Get/Set Call Number State
        /// </summary>
        public PhoneNumberState NumberState
        {
            get { return m_numberState; }
            set { m_numberState = value; }
        }

        /// <summary>
        /// Get/Set Call Direction
        /// </summary>
        public CallDirectionEnum CallDirection
        {
            get { return m_direction; }
            set { m_direction = value; }
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// Leaves CallCaller null, so the parameterless FindCallersInDB needs CallCaller set first.
        /// </summary>
        public Call()
        {

        }

        public Call(string phoneNumberRaw, string internationalPrefix, CallDirectionEnum direction)
        {
            // Only the far party is filled in; CallCalled, CallType and CallState keep their
            // defaults.
            m_caller = new Caller(phoneNumberRaw, internationalPrefix, string.Empty, string.Empty);
            m_direction = direction;
        }

        public Call(string phoneNumberRaw, string internationalPrefix, string switchBoardPrefix, CallDirectionEnum direction)
        {
            m_caller = new Caller(phoneNumberRaw, internationalPrefix, string.Empty, switchBoardPrefix);
            m_direction = direction;
        }

        /// <summary>
        /// Find a Call object in database and fills array for available Callers
        /// </summary>
        public void FindCallersInDB()
        {
            FindCallersInDB(m_caller.PhoneNumber);
        }

        /// <summary>
        /// Find a Call object in database and fills array for available Callers
        /// </summary>
        public void FindCallersInDB(PhoneNumber phoneNumber)
        {
            // The license version picks the store: the CRM SQL database via the CRMconnection
            // connection string, or the Access file. For any other version, the contact list is
            // left as it was.
            switch (License.Instance.Version)
            {
                case ProgramVersionEnum.CRM:
                    m_knowCallers = CRMdata.GetCRMContactsByPhone(phoneNumber, Support.GetConnectionString("CRMconnection"));
                    break;
                case ProgramVersionEnum.MDB:
                    // More than one licensed user counts as multi-user, so 0 or 1 user gives
                    // isSingleUser true, which is passed to Support.GetMdbFile.
                    bool isSingleUser = License.Instance.NumberOfUsers > 1 ? false : true;
                    m_knowCallers = CRMdata.GetMDBContactsByPhone(phoneNumber, Support.GetMdbFile(isSingleUser));
                    break;
            }
            // Each lookup sets NumberState from its result: an empty list gives IsNotInDB, and one
            // or more contacts give IsInDB.
            if (m_knowCallers.Count == 0)
            {
                m_numberState = PhoneNumberState.IsNotInDB;
                return;
            }
            m_numberState = PhoneNumberState.IsInDB;
        }

        /// <summary>
        /// Returns null both before any lookup and when the lookup found nothing, so this result
        /// alone doesn't tell the two cases apart.
        /// </summary>
        public Caller GetFirstCaller()
        {
            if (m_knowCallers == null)
                return null;
            
            if (m_knowCallers.Count > 0)
                return m_knowCallers[0];
            else
                return null;
        } 
        #endregion
    }
}
