/*
 * Forwards a dial request made on any RemoteClass instance to the handlers subscribed to the
 * static onDialNumber event.
 */
using System;

namespace CTIrmt
{
    public delegate void DialPhoneEvent(string phoneNumber, object sender);

    public class RemoteClass : MarshalByRefObject
    {
        /// <summary>
        /// Static, so one handler list is shared by every instance.
        /// </summary>
        public static event DialPhoneEvent onDialNumber;
        
        public void Dial(string phoneNumber)
        {
            // If there are no subscribers, the number is silently dropped.
            if (onDialNumber != null)
              onDialNumber(phoneNumber, this);
        }
    }
}
