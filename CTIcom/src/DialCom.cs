/*
 * Exposes a COM-callable Dial that forwards a string to a RemoteClass object over .NET Remoting
 * IPC and returns whether the call succeeded.
 */
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using CTIrmt;
using System.Runtime.Remoting;

namespace CTIcom
{
    [ProgIdAttribute("CTI.DialCom")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [GuidAttribute("86D885C4-9C55-48e8-A0BC-1A1C3A5F1719")]
    public class DialCom
    {
        /// <summary>
        /// Static, so it is shared by all instances; the first Dial sets it, and channel and
        /// client-type registration happen once per process.
        /// </summary>
        private static IpcChannel ipc;
        
        [ComVisible(true)]
        /// <summary>
        /// call the remote class and Dial(str)
        /// returning false if the remote server is not present or otherwise fails.
        /// </summary>
        public bool Dial(string str)
        {            
            try
            {
                if (ipc == null)
                {
                    
                    ipc = new IpcChannel();
                    ChannelServices.RegisterChannel(ipc,false);                    
                    WellKnownClientTypeEntry entry = new WellKnownClientTypeEntry(typeof(RemoteClass), "ipc://localhost:12345/TestClass");
                    // After this, new RemoteClass() returns a proxy to the server rather than a
                    // local object.
                    RemotingConfiguration.RegisterWellKnownClientType(entry);
                    string uri;
                    ipc.CreateMessageSink("ipc://localhost:12345/TestClass", null, out uri);

                }
                RemoteClass rc = new RemoteClass();                
                rc.Dial(str);
            }
            catch                 
            { 
                // Any exception, such as an unreachable server, becomes false for the COM caller
                // instead of propagating.
                return false;
            }
            return true;
        }
    }
}
