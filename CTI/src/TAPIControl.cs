/*
 * Wraps the TAPI 3 COM object for one telephone line. It initializes TAPI, selects the address
 * named by the caller, places outbound calls, and turns TAPI notifications into the class's own
 * events. The order the code needs is construction first, which starts TAPI and an optional
 * heartbeat timer. TAPIInit follows with the line name, and then ServiceOn is set to true so that
 * events are passed on. CreateCall and DisconnectCreatedCall share the single outbound call kept
 * in m_call, and Dispose shuts TAPI down.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TAPI3Lib;

namespace CTI
{
    public class TAPIControl : IDisposable
    {
        #region MEMBERS

        private TAPI m_tapi;
        private ITAddress m_callAddress;
        private ITCollection m_enumAddress;
        /// <summary>
        /// Filled by TAPIInit, mapping TAPI's 1-based address index to the address name.
        /// </summary>
        private Dictionary<int, string> m_enumStringAddress;
        private string m_serviceProvider = string.Empty;
        /// <summary>
        /// False by default, so every TAPI event is dropped until ServiceOn is set to true.
        /// </summary>
        private bool m_serviceOn;
        private System.Threading.Timer m_heartBeat;

        public delegate void ListShow(Call call);
        public ListShow addtolist = null;

        /// <summary>
        /// The last call placed by CreateCall; it is cleared when placing fails or
        /// DisconnectCreatedCall runs.
        /// </summary>
        private ITBasicCallControl m_call;

        #endregion

        #region PROPERTIES


        public Dictionary<int, string> EnumStringAddress
        {
            get { return m_enumStringAddress; }
        }

        public ITCollection EnumAddress
        {
            get { return m_enumAddress; }
        }
        #endregion

        #region EVENT

        public event TAPIEvent onOffering;
        public event TAPIEvent onDisconnected;
        public event TAPIEvent onConnected;
        public event TAPIProgressEvent onInProgress;
        public event TAPIEvent onCallNotification;
        public event TAPICallEvent onCallPreCreate;
        public event TAPIHeartBeatEvent onHeartBeatTick;
        #endregion

        /// <summary>
        /// tapi3control function
        /// </summary>
        public TAPIControl()
        {
            m_tapi = new TAPIClass();
            try
            {

                m_tapi.Initialize();
                int heartBeatInt = 0;
                // HeartBeatInterval is read in seconds. A missing or non-numeric value leaves 0,
                // and 0 or less means no timer. With 30, the first tick comes after 1000 ms and
                // then every 30000 ms.
                int.TryParse(Support.GetConfigValue("HeartBeatInterval"), out heartBeatInt);
                if (heartBeatInt > 0)
                {
                    // System.Threading.Timer runs its callback on a thread-pool thread, so
                    // onHeartBeatTick handlers run there, not on the thread that built this
                    // object.
                    m_heartBeat = new System.Threading.Timer(new System.Threading.TimerCallback(HeartBeatTick));
                    m_heartBeat.Change(1000, heartBeatInt * 1000);
                }
            }
            catch (Exception ex)
            {
                CTIfrmTray.Log.Info("TAPIControl:Constructor Exception", ex);
                // Initialization errors are logged and rethrown wrapped, so the address list below
                // is read only after Initialize has succeeded.
                throw new Exception("TAPI inicialization failed!", ex);
            }
            // TAPI must be initialized before its addresses can be read.
            m_enumAddress = m_tapi.Addresses;
        }

        /// <summary>
        /// Takes the address named lineId as the call address and hooks TAPI's call events for it.
        /// </summary>
        /// <param name="lineId">Address name of the line</param>
        public void TAPIInit(string lineId)
        {
            // A new dictionary on each call, so calling TAPIInit again doesn't hit duplicate keys.
            m_enumStringAddress = new Dictionary<int, string>();
            // ITCollection indices start at 1, hence the loop bounds. Every address is listed, and
            // if several carry the lineId name, the last one is used.
            for (int i = 1; i <= m_enumAddress.Count; i++)
            {
                ITAddress address = (ITAddress)m_enumAddress[i];
                m_enumStringAddress.Add(i, address.AddressName);
                if (address.AddressName == lineId)
                    m_callAddress = address;
            }
            // Without a matching address, nothing is registered and CreateCall can't be used.
            if (m_callAddress == null)
                throw new Exception(CTIRes.ExceptionNoTAPILine);

            // TAPI delivers only the event kinds in this filter, and m_tapi_Event handles exactly
            // these six.
            m_tapi.EventFilter = (int)(TAPI_EVENT.TE_CALLNOTIFICATION | TAPI_EVENT.TE_CALLSTATE | TAPI_EVENT.TE_DIGITEVENT
                | TAPI_EVENT.TE_GENERATEEVENT | TAPI_EVENT.TE_PHONEEVENT | TAPI_EVENT.TE_GATHERDIGITS);
            m_tapi.ITTAPIEventNotification_Event_Event += new ITTAPIEventNotification_EventEventHandler(m_tapi_Event);
            // Media type 8 is audio; the program monitors and owns the calls on the line.
            m_tapi.RegisterCallNotifications(m_callAddress, true, true, 8, 1);
        }

        private void m_tapi_Event(TAPI_EVENT te, object eobj)
        {
            // With ServiceOn false, every event is ignored, call-state changes included.
            if (m_serviceOn)
            {
                try
                {
                    ITCallNotificationEvent pCallNotEvent;
                    ITDigitDetectionEvent pDigitDetect;
                    ITDigitGenerationEvent pGenDigit;
                    ITPhoneEvent pPhoneEvent;
                    ITDigitsGatheredEvent pGatherDigits;
                    switch (te)
                    {
                        // Call notifications go to onCallNotification with the call's info. The
                        // digit, generation, phone and gather events below are only logged.
                        case TAPI_EVENT.TE_CALLNOTIFICATION:
                            pCallNotEvent = (ITCallNotificationEvent)eobj;
                            CTIfrmTray.Log.Info("TAPIControl:CALLNOTIFICATION " + pCallNotEvent.Call.CallState.ToString());
                            if (onCallNotification != null)
                                onCallNotification(pCallNotEvent.Call, this);
                            break;
                        case TAPI_EVENT.TE_DIGITEVENT:
                            pDigitDetect = (ITDigitDetectionEvent)eobj;
                            CTIfrmTray.Log.Info("TAPIControl:DIGIEVENT " + pDigitDetect.Call.CallState.ToString());
                            break;

                        case TAPI_EVENT.TE_GENERATEEVENT:
                            pGenDigit = (ITDigitGenerationEvent)eobj;
                            CTIfrmTray.Log.Info("TAPIControl:GENERATEEVENT " + pGenDigit.Call.CallState.ToString());
                            break;
                        case TAPI_EVENT.TE_PHONEEVENT:
                            pPhoneEvent = (ITPhoneEvent)eobj;
                            CTIfrmTray.Log.Info("TAPIControl:PHONEEVENT " + pPhoneEvent.Call.CallState.ToString());
                            break;
                        case TAPI_EVENT.TE_GATHERDIGITS:
                            pGatherDigits = (ITDigitsGatheredEvent)eobj;
                            CTIfrmTray.Log.Info("TAPIControl:GATHERDIGITS " + pGatherDigits.Call.CallState.ToString());
                            break;

                        case TAPI_EVENT.TE_CALLSTATE:
                            ITCallStateEvent pCallStateEve = (ITCallStateEvent)eobj;
                            ITCallInfo pCallInfo = pCallStateEve.Call;
                            CTIfrmTray.Log.Info("TAPIControl:CALLSTATE " + pCallInfo.CallState.ToString());

                            // Idle is only logged; in-progress, connected, disconnected and
                            // offering raise their matching events; any other state is dropped.
                            switch (pCallInfo.CallState)
                            {
                                case CALL_STATE.CS_IDLE:
                                    CTIfrmTray.Log.Info("TAPIControl:CS_IDLE " + pCallInfo.CallState.ToString());
                                    break;
                                case CALL_STATE.CS_INPROGRESS:
                                    if (onInProgress != null)
                                        onInProgress(pCallInfo, this);
                                    break;
                                case CALL_STATE.CS_CONNECTED:
                                    if (onConnected != null)
                                        onConnected(pCallInfo, this);
                                    break;
                                case CALL_STATE.CS_DISCONNECTED:
                                    if (onDisconnected != null)
                                        onDisconnected(pCallInfo, this);
                                    break;
                                case CALL_STATE.CS_OFFERING:
                                    if (onOffering != null)
                                        onOffering(pCallInfo, this);
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failure in a handler is logged and then thrown again, wrapped, out of this
                    // TAPI event callback.
                    CTIfrmTray.Log.Info("TAPIControl:tapi_Event Exception", ex);
                    throw new Exception(ex.Message, ex);
                }
            }
        }


        /// <summary>
        /// Create Call
        /// </summary>
        /// <param name="PhoneNumber">Phone number to call</param>
        /// <param name="SwitchBoardPrefix">Switch board prefix</param>
        /// <param name="InternationalPrefix">International prefix</param>
        /// <param name="callType">Call type - Internal-> without switch board prefix, External -> with switch board prefix</param>
        /// <returns>Returns the new Call object or null if there is no TAPI3.1 pre create event assignment</returns>
        public Call CreateCall(string PhoneNumber, string SwitchBoardPrefix, string InternationalPrefix, CallTypeEnum callType)
        {
            m_call = null;
            try
            {
                //Switch board prefix
                string sbPrefix = string.Empty;
                // Only external calls dial the switchboard prefix. With prefix 0 and number
                // 123456, an External call dials 0123456 and any other type dials 123456.
                if (callType == CallTypeEnum.External)
                    sbPrefix = SwitchBoardPrefix;
                else
                    sbPrefix = "";

                CTIfrmTray.Log.Info("TAPIControl:CREATECall state:" + m_callAddress.State.ToString());
                Call call = null;
                // The Call object, its database lookup and onCallPreCreate all happen before
                // dialling, so subscribers see the caller data before any TAPI call exists.
                // Without a subscriber, no lookup is done.
                if (onCallPreCreate != null)
                {
                    call = new Call(PhoneNumber, InternationalPrefix, SwitchBoardPrefix, CallDirectionEnum.OutBound);
                    call.CallType = callType;
                    call.FindCallersInDB();
                    onCallPreCreate(call, this);
                }
                // Address type 1 dials by phone number and media type 8 is audio. Connect(false)
                // starts the call asynchronously, so its progress arrives later through the
                // call-state events.
                m_call = m_callAddress.CreateCall(sbPrefix + PhoneNumber, 1, 8);
                m_call.Connect(false);
                CTIfrmTray.Log.Info("CREATECall state:" + m_callAddress.State.ToString());
                return call;
            }
            catch (Exception ex)
            {
                // If the call was created but Connect failed, the created call is disconnected
                // before the wrapped exception is thrown.
                if (m_call != null)
                    m_call.Disconnect(DISCONNECT_CODE.DC_REJECTED);
                m_call = null;
                CTIfrmTray.Log.Info("TAPIControl:CREATECall Exception", ex);
                throw new Exception(ex.Message, ex);
            }
        }



        /// <summary>
        /// Enables or disables handling of TAPI events.
        /// </summary>
        public bool ServiceOn
        {
            get { return m_serviceOn; }
            set { m_serviceOn = value; }
        }

        /// <summary>
        /// Passes the chosen line address's state to subscribers on each timer tick.
        /// </summary>
        private void HeartBeatTick(object state)
        {
            if(onHeartBeatTick != null)
                onHeartBeatTick(m_callAddress.State, this);
        }
        public void DisconnectCreatedCall()
        {
            if (m_call != null)
            {
                m_call.Disconnect(DISCONNECT_CODE.DC_REJECTED);
                m_call = null;
            }
            // onDisconnected fires with a null call even when no call was open, so its handlers
            // must accept null call info.
            if (onDisconnected != null)
                onDisconnected(null, this);
        }

        public void Dispose()
        {
            if (m_tapi != null)
            {
                // Shutdown runs only once; later Dispose calls see null and do nothing. The
                // heartbeat timer stops with it.
                if (m_heartBeat != null)
                    m_heartBeat.Dispose();
                m_tapi.Shutdown();
                m_tapi = null;
            }
        }
    }
}
