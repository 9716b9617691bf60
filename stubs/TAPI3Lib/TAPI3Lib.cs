// Stand-in for TAPI3Lib, the COM interop of Windows' TAPI 3 telephony service, which this
// machine lacks: a plain telephony service with one phone device on two lines (addresses). Only
// the members that the tray program calls, under the interop's names and with TAPI's values.
// What happens on the far side of the line is typed on the program's standard input, one
// command a line (or handed to TAPIClass.Execute):
//   ring NUMBER [internal]   an incoming call from NUMBER
//   dial NUMBER              someone dials NUMBER on the handset itself
//   answer / hangup          the current call connects / ends
//   offline / online         the line goes out of / back into service
using System;
using System.Collections.Generic;
using System.Threading;

namespace TAPI3Lib
{
    public enum TAPI_EVENT
    {
        TE_CALLNOTIFICATION = 0x4,
        TE_CALLSTATE = 0x8,
        TE_DIGITEVENT = 0x8000,
        TE_GENERATEEVENT = 0x10000,
        TE_PHONEEVENT = 0x200000,
        TE_GATHERDIGITS = 0x800000
    }
    public enum CALL_STATE { CS_IDLE = 0, CS_INPROGRESS = 1, CS_CONNECTED = 2, CS_DISCONNECTED = 3, CS_OFFERING = 4 }
    public enum ADDRESS_STATE { AS_INSERVICE = 0, AS_OUTOFSERVICE = 1 }
    public enum DISCONNECT_CODE { DC_NORMAL = 0, DC_NOANSWER = 1, DC_REJECTED = 2 }
    public enum CALLINFO_STRING { CIS_CALLERIDNUMBER = 1, CIS_CALLEDIDNUMBER = 3 }
    public enum CALLINFO_LONG { CIL_ORIGIN = 7 }

    public delegate void ITTAPIEventNotification_EventEventHandler(TAPI_EVENT TapiEvent, object pEvent);

    public interface ITCollection
    {
        int Count { get; }
        object this[int Index] { get; }
    }

    public interface ITAddress
    {
        string AddressName { get; }
        ADDRESS_STATE State { get; }
        ITBasicCallControl CreateCall(string pDestAddress, int lAddressType, int lMediaTypes);
    }

    public interface ITBasicCallControl
    {
        void Connect(bool fSync);
        void Disconnect(DISCONNECT_CODE code);
    }

    public interface ITCallInfo
    {
        CALL_STATE CallState { get; }
        string get_CallInfoString(CALLINFO_STRING CallInfoString);
        int get_CallInfoLong(CALLINFO_LONG CallInfoLong);
    }

    public interface ITCallNotificationEvent { ITCallInfo Call { get; } }
    public interface ITCallStateEvent { ITCallInfo Call { get; } }
    public interface ITDigitDetectionEvent { ITCallInfo Call { get; } }
    public interface ITDigitGenerationEvent { ITCallInfo Call { get; } }
    public interface ITPhoneEvent { ITCallInfo Call { get; } }
    public interface ITDigitsGatheredEvent { ITCallInfo Call { get; } }

    public interface TAPI
    {
        void Initialize();
        void Shutdown();
        ITCollection Addresses { get; }
        int EventFilter { get; set; }
        int RegisterCallNotifications(ITAddress pAddress, bool fMonitor, bool fOwner, int lMediaTypes, int lCallbackInstance);
        event ITTAPIEventNotification_EventEventHandler ITTAPIEventNotification_Event_Event;
    }

    /// <summary>
    /// The telephony service. Events are delivered on a thread of its own, after the call that
    /// caused them has returned; a handler's exception is reported and the service carries on.
    /// </summary>
    public class TAPIClass : TAPI
    {
        private static readonly object s_lock = new object();
        private static TAPIClass s_current;
        private static Thread s_reader;

        private readonly Address[] m_addresses;
        private readonly Queue<KeyValuePair<TAPI_EVENT, object>> m_events = new Queue<KeyValuePair<TAPI_EVENT, object>>();
        private Address m_registered;
        private Call m_call;
        private bool m_running;

        public event ITTAPIEventNotification_EventEventHandler ITTAPIEventNotification_Event_Event;

        public TAPIClass()
        {
            // These two lines are fixed in this stub, whereas TAPI lists the addresses of the
            // telephony devices actually installed on the machine.
            m_addresses = new Address[] { new Address(this, "Line 201"), new Address(this, "Line 202") };
        }

        public int EventFilter { get; set; }

        public ITCollection Addresses
        {
            get { return new Collection(m_addresses); }
        }

        public void Initialize()
        {
            lock (s_lock)
            {
                m_running = true;
                new Thread(Dispatch) { IsBackground = true, Name = "TAPI events" }.Start();
                s_current = this;
                if (s_reader == null)
                {
                    s_reader = new Thread(ReadCommands) { IsBackground = true, Name = "TAPI line commands" };
                    s_reader.Start();
                }
            }
        }

        public void Shutdown()
        {
            lock (s_lock)
            {
                m_running = false;
                if (s_current == this)
                    s_current = null;
                Monitor.PulseAll(s_lock);
            }
        }

        /// <summary>
        /// This stub ignores fMonitor, fOwner and lMediaTypes, and it returns lCallbackInstance
        /// where TAPI returns its own registration cookie. Registering another address replaces the
        /// single registered one here, while TAPI keeps registrations on several addresses.
        /// </summary>
        public int RegisterCallNotifications(ITAddress pAddress, bool fMonitor, bool fOwner, int lMediaTypes, int lCallbackInstance)
        {
            m_registered = (Address)pAddress;
            return lCallbackInstance;
        }

        /// <summary>
        /// Carries out one far-side command on the running service, as if typed on standard input.
        /// </summary>
        public static void Execute(string command)
        {
            TAPIClass tapi;
            lock (s_lock)
                tapi = s_current;
            string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : string.Empty;
            if (tapi == null)
                Console.Error.WriteLine("TAPI stand-in: no telephony service is running, ignored: " + command);
            else if (verb == "ring" && words.Length > 1)
            {
                Call call = new Call(tapi, tapi.Line, CALL_STATE.CS_OFFERING);
                call.CallerNumber = words[1];
                call.Origin = words.Length > 2 && words[2] == "internal" ? 2 : 4;
                tapi.m_call = call;
                tapi.Raise(TAPI_EVENT.TE_CALLNOTIFICATION, call);
                tapi.Raise(TAPI_EVENT.TE_CALLSTATE, call);
            }
            else if (verb == "dial" && words.Length > 1)
            {
                Call call = new Call(tapi, tapi.Line, CALL_STATE.CS_INPROGRESS);
                call.CalledNumber = words[1];
                call.Origin = 1;
                tapi.m_call = call;
                tapi.Raise(TAPI_EVENT.TE_CALLNOTIFICATION, call);
            }
            else if (verb == "answer" && tapi.m_call != null)
                tapi.m_call.ChangeState(CALL_STATE.CS_CONNECTED);
            else if (verb == "hangup" && tapi.m_call != null)
                tapi.m_call.ChangeState(CALL_STATE.CS_DISCONNECTED);
            else if (verb == "offline" || verb == "online")
                tapi.Line.State = verb == "offline" ? ADDRESS_STATE.AS_OUTOFSERVICE : ADDRESS_STATE.AS_INSERVICE;
            else
                Console.Error.WriteLine("TAPI stand-in: unknown command or no current call, ignored: " + command);
        }

        /// <summary>
        /// The line the far side reaches: the one registered for call notifications, else the first.
        /// </summary>
        private Address Line
        {
            get { return m_registered ?? m_addresses[0]; }
        }

        private static void ReadCommands()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                Execute(line);
        }

        internal void Raise(TAPI_EVENT kind, Call call)
        {
            if (call.Address != m_registered || (EventFilter & (int)kind) == 0)
                return;
            lock (s_lock)
            {
                m_events.Enqueue(new KeyValuePair<TAPI_EVENT, object>(kind, new CallEvent(call.Snapshot())));
                Monitor.PulseAll(s_lock);
            }
        }

        private void Dispatch()
        {
            while (true)
            {
                KeyValuePair<TAPI_EVENT, object> next;
                lock (s_lock)
                {
                    while (m_running && m_events.Count == 0)
                        Monitor.Wait(s_lock);
                    if (!m_running)
                        return;
                    next = m_events.Dequeue();
                }
                ITTAPIEventNotification_EventEventHandler handler = ITTAPIEventNotification_Event_Event;
                try
                {
                    if (handler != null)
                        handler(next.Key, next.Value);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("TAPI stand-in: event handler failed: " + ex.Message);
                }
            }
        }

        internal void Placed(Call call)
        {
            m_call = call;
            Console.WriteLine("TAPI stand-in: " + call.Address.AddressName + " calls " + call.CalledNumber);
        }
    }

    internal class Collection : ITCollection
    {
        private readonly object[] m_items;

        public Collection(object[] items)
        {
            m_items = items;
        }

        public int Count
        {
            get { return m_items.Length; }
        }

        /// <summary>
        /// 1-based, as COM collections are.
        /// </summary>
        public object this[int Index]
        {
            get { return m_items[Index - 1]; }
        }
    }

    internal class Address : ITAddress
    {
        private readonly TAPIClass m_tapi;

        public Address(TAPIClass tapi, string name)
        {
            m_tapi = tapi;
            AddressName = name;
        }

        public string AddressName { get; private set; }

        public ADDRESS_STATE State { get; set; }

        /// <summary>
        /// lAddressType and lMediaTypes are ignored here, whereas TAPI uses them to choose the
        /// address type and media for the new call.
        /// </summary>
        public ITBasicCallControl CreateCall(string pDestAddress, int lAddressType, int lMediaTypes)
        {
            Call call = new Call(m_tapi, this, CALL_STATE.CS_IDLE);
            call.CalledNumber = pDestAddress;
            call.Origin = 1;
            return call;
        }
    }

    internal class Call : ITBasicCallControl, ITCallInfo
    {
        private readonly TAPIClass m_tapi;

        public Call(TAPIClass tapi, Address address, CALL_STATE state)
        {
            m_tapi = tapi;
            Address = address;
            CallState = state;
            CallerNumber = string.Empty;
            CalledNumber = string.Empty;
        }

        public Address Address { get; private set; }
        public CALL_STATE CallState { get; private set; }
        public string CallerNumber { get; set; }
        public string CalledNumber { get; set; }
        public int Origin { get; set; }

        /// <summary>
        /// fSync is ignored and the call stops at in progress. With TAPI, a synchronous Connect
        /// returns only once the call has connected or failed.
        /// </summary>
        public void Connect(bool fSync)
        {
            m_tapi.Placed(this);
            ChangeState(CALL_STATE.CS_INPROGRESS);
        }

        public void Disconnect(DISCONNECT_CODE code)
        {
            ChangeState(CALL_STATE.CS_DISCONNECTED);
        }

        public void ChangeState(CALL_STATE state)
        {
            CallState = state;
            m_tapi.Raise(TAPI_EVENT.TE_CALLSTATE, this);
        }

        /// <summary>
        /// The call as it is now, for an event that is delivered later.
        /// </summary>
        public Call Snapshot()
        {
            return (Call)MemberwiseClone();
        }

        public string get_CallInfoString(CALLINFO_STRING CallInfoString)
        {
            return CallInfoString == CALLINFO_STRING.CIS_CALLERIDNUMBER ? CallerNumber : CalledNumber;
        }

        /// <summary>
        /// Every CALLINFO_LONG request returns the origin here, whereas TAPI returns whichever
        /// value the argument asks for.
        /// </summary>
        public int get_CallInfoLong(CALLINFO_LONG CallInfoLong)
        {
            return Origin;
        }
    }

    internal class CallEvent : ITCallNotificationEvent, ITCallStateEvent, ITDigitDetectionEvent,
        ITDigitGenerationEvent, ITPhoneEvent, ITDigitsGatheredEvent
    {
        public CallEvent(ITCallInfo call)
        {
            Call = call;
        }

        public ITCallInfo Call { get; private set; }
    }
}
