using System;
using System.Collections.Generic;
using TAPI3Lib;
using Xunit;

namespace CTI.Tests
{
    /// <summary>
    /// TAPIControl on the TAPI stand-in's line, joined as CTIfrmTray.TapiInit joins it.
    /// </summary>
    public class TapiControlTests : IDisposable
    {
        private readonly TAPIControl tapic = new TAPIControl();
        private readonly List<string> events = new List<string>();

        public TapiControlTests()
        {
            tapic.TAPIInit(Support.GetConfigValue("LineId"));
            tapic.onCallNotification += (info, sender) => Add("notification", info, CALLINFO_STRING.CIS_CALLERIDNUMBER);
            tapic.onOffering += (info, sender) => Add("offering", info, CALLINFO_STRING.CIS_CALLERIDNUMBER);
            tapic.onInProgress += (info, sender) => Add("inprogress", info, CALLINFO_STRING.CIS_CALLEDIDNUMBER);
            tapic.onDisconnected += (info, sender) => Add("disconnected", info, CALLINFO_STRING.CIS_CALLEDIDNUMBER);
        }

        public void Dispose()
        {
            tapic.Dispose();
        }

        /// <summary>
        /// This runs on the event thread while the tests read Events on their own thread, hence the
        /// lock on both sides. A null info records the event name alone.
        /// </summary>
        private void Add(string name, ITCallInfo info, CALLINFO_STRING number)
        {
            lock (events)
                events.Add(info == null ? name : name + " " + info.get_CallInfoString(number) + " " + info.get_CallInfoLong(CALLINFO_LONG.CIL_ORIGIN));
        }

        private string[] Events
        {
            get { lock (events) return events.ToArray(); }
        }

        [Fact]
        public void Ring_RaisesCallNotificationThenOffering()
        {
            tapic.ServiceOn = true;
            TAPIClass.Execute("ring 603123456 internal");
            Assert.True(TestSupport.WaitFor(() => Events.Length == 2));
            Assert.Equal(new[] { "notification 603123456 2", "offering 603123456 2" }, Events);
        }

        [Fact]
        public void CreatedCall_RaisesInProgress_AndDisconnectRaisesDisconnected()
        {
            tapic.ServiceOn = true;
            // The number comes back as 0603123456 with origin 1, so for an external call the
            // second argument is placed in front of the dialled number.
            tapic.CreateCall("603123456", "0", "+420", CallTypeEnum.External);
            Assert.True(TestSupport.WaitFor(() => Events.Length == 1));
            tapic.DisconnectCreatedCall();
            // This waits for three events but checks only that one of them is the disconnect, so
            // the events after the first need not arrive in a fixed order.
            Assert.True(TestSupport.WaitFor(() => Events.Length == 3));
            Assert.Equal("inprogress 0603123456 1", Events[0]);
            Assert.Contains("disconnected 0603123456 1", Events);
        }

        [Fact]
        public void HeartBeat_ReportsLineOutOfService()
        {
            ADDRESS_STATE? state = null;
            tapic.onHeartBeatTick += (lineState, sender) => state = lineState;
            TAPIClass.Execute("offline");
            Assert.True(TestSupport.WaitFor(() => state != null));
            Assert.Equal(ADDRESS_STATE.AS_OUTOFSERVICE, state);
        }

        [Fact]
        public void Dispose_StopsHeartBeatBeforeItsFirstTick()
        {
            int ticks = 0;
            tapic.onHeartBeatTick += (lineState, sender) => System.Threading.Interlocked.Increment(ref ticks);
            tapic.Dispose();
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(0, ticks);
        }

        [Fact]
        public void ServiceOff_DropsEvents()
        {
            tapic.ServiceOn = false;
            // Without internal the origin would be 4, but with the service off nothing should be
            // recorded at all. The half-second sleep gives the event thread time to deliver
            // anything that leaks through.
            TAPIClass.Execute("ring 603123456");
            System.Threading.Thread.Sleep(500);
            Assert.Empty(Events);
        }

        [Fact]
        public void UnknownLineId_Throws()
        {
            using (TAPIControl other = new TAPIControl())
            {
                Exception ex = Assert.Throws<Exception>(() => other.TAPIInit("no such line"));
                Assert.Equal(new System.Resources.ResourceManager("CTI.CTIRes", typeof(TAPIControl).Assembly).GetString("ExceptionNoTAPILine"), ex.Message);
            }
        }
    }
}
