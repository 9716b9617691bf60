using System;
using System.Windows.Forms;
using TAPI3Lib;

namespace CTI
{
    #region enums
    public enum CallTypeEnum { Internal, External }
    public enum CallDirectionEnum { InBound, OutBound }
    public enum CallStateEnum
    {
        /// <summary>
        /// State OFFERING - source caller is calling to lines
        /// </summary>
        Offering,
        /// <summary>
        /// State CONNECTED - source caller is used this lines
        /// </summary>
        Connected,
        /// <summary>
        ///  State DISCONNECTED - source caller hang up
        /// </summary>
        Disconnected,
        /// <summary>
        /// State IDLE - source caller waiting for call
        /// </summary>
        Idle,
        /// <summary>
        /// State Progress - source caller waiting for other caller to connect
        /// </summary>
        InProgress,
        /// <summary>
        /// State WaitingForHangUp - Used for conference calls
        /// </summary>
        WaitingForHangUp
    }

    public enum IconState { Normal, Ringing, Accepted, Stopped }
    public enum PhoneNumberState { IsInDB, IsNotInDB, Invisible }
    public enum ProgramVersionEnum { MDB, CRM }

    /// <summary>
    /// Values are distinct powers of two, so several call properties can be OR-ed into one value
    /// and tested bit by bit. 8 is not assigned.
    /// </summary>
    public enum TAPICallType : int   
    {
        OutBound = 1,
        Internal = 2,
        External = 4,
        Unknow = 16,
        UnAvailable = 32,
        Conference = 64,
        InBound = 128,
    }
    #endregion enums

    #region delegates    
    /// <summary>
    /// Raised with the TAPI call info whenever a call event is reported for the line.
    /// </summary>
    public delegate void TAPIEvent(ITCallInfo callInfo, object sender);

    /// <summary>
    /// Reports the progress of a call as it happens.
    /// </summary>
    public delegate void TAPIProgressEvent(ITCallInfo callInfo, object sender);
        //zasielanie informacie spat, vstupujuceho postupu hovoru

    public delegate void TAPIHeartBeatEvent(ADDRESS_STATE state, object sender);
        //informacie pre vizualizaciu spravania sa linky

    public delegate void TAPICallEvent(Call newCall, object sender);

    #endregion delegates
}
