using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using TAPI3Lib;
using Xunit;

namespace CTI.Tests
{
    /// <summary>
    /// The tray form, created and run as Program.Main does, on a UI thread of its own.
    /// </summary>
    public class TrayFormFixture : IDisposable
    {
        /// <summary>
        /// Assigned on the UI thread before the Load event fires, so it is not null once the
        /// constructor has returned.
        /// </summary>
        public CTIfrmTray Form;

        public TrayFormFixture()
        {
            // Help and Reset TAPI start the browser and tcmsetup stand-ins from PATH.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/bin")) + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            ManualResetEvent loaded = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                // Licence version and cultures are set on the UI thread before the form is built,
                // so the form's constructor and handlers run under them.
                License.Instance.Version = ProgramVersionEnum.MDB;
                Thread.CurrentThread.CurrentCulture = new CultureInfo(Support.GetConfigValue("Culture"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Support.GetConfigValue("Culture"));
                Form = new CTIfrmTray();
                Form.Visible = false;
                Form.Load += (sender, e) => loaded.Set();
                Application.Run(Form);
            });
            // Windows Forms needs a single-threaded apartment for its message loop.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if the message loop never
            // ends.
            ui.IsBackground = true;
            ui.Start();
            Assert.True(loaded.WaitOne(TimeSpan.FromSeconds(30)));
        }

        /// <summary>
        /// Reads a private instance field by name on the form thread; an unknown name makes
        /// GetField return null, and a wrong T fails the cast.
        /// </summary>
        public T Get<T>(string field)
        {
            return (T)Form.Invoke(new Func<object>(() =>
                typeof(CTIfrmTray).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form)));
        }

        public string Text(string control)
        {
            // The inner Get also calls Invoke, but Invoke from the form's own thread runs the
            // delegate directly instead of deadlocking.
            return (string)Form.Invoke(new Func<object>(() => Get<Control>(control).Text));
        }

        public void Dispose()
        {
            // Exits through the menu handler on the form thread, so the form goes through its own
            // shutdown path.
            Form.Invoke(new Action(() => typeof(CTIfrmTray).GetMethod("tsmExit_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { Form, EventArgs.Empty })));
            // Channel registration is process-wide and outlives the form, so the ipc channel is
            // removed here as well.
            ChannelServices.UnregisterChannel(ChannelServices.GetChannel("ipc"));
        }
    }

    public class TrayFormTests : IClassFixture<TrayFormFixture>
    {
        private readonly TrayFormFixture tray;
        private readonly ResourceManager res = new ResourceManager("CTI.CTIRes", typeof(CTIfrmTray).Assembly);

        public TrayFormTests(TrayFormFixture fixture)
        {
            tray = fixture;
        }

        /// <summary>
        /// Runs the CTIcom example in a process of its own, as another program would dial.
        /// </summary>
        public static string DialFromOtherProgram(string number)
        {
            // The path and the number are quoted because numbers such as "+420 603/123 456"
            // contain spaces.
            ProcessStartInfo start = new ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DialExample.exe") + "\" \"" + number + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (Process p = Process.Start(start))
            {
                // Output is read to its end before WaitForExit, so a full pipe buffer cannot block
                // the child while the test waits for it.
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void Menu_ShowsResourceTexts_AndWithoutLicenceServiceAndDiallingAreOff()
        {
            // The items are read on the form thread; items[0] is the start/stop item and items[5]
            // the number box.
            ToolStripItem[] items = (ToolStripItem[])tray.Form.Invoke(new Func<object>(() => new ToolStripItem[] {
                tray.Get<ToolStripItem>("tsmStartStop"), tray.Get<ToolStripItem>("tsmAbout"), tray.Get<ToolStripItem>("tsmResetTapi"),
                tray.Get<ToolStripItem>("tsmHelp"), tray.Get<ToolStripItem>("tsmExit"), tray.Get<ToolStripItem>("tsTxtPhoneNumber") }));
            // Take(5) leaves out the number box, whose text is not a fixed menu caption.
            Assert.Equal(new[] { "Stop", "About", "Reset TAPI", "Help", "Exit" }, Array.ConvertAll(items, i => i.Text).Take(5));
            Assert.False(items[0].Enabled);
            Assert.False(items[5].Enabled);
            Assert.True(items[1].Enabled);
            Assert.False(tray.Get<TAPIControl>("tapic").ServiceOn);
        }

        [Fact]
        public void Ring_FillsPopupWithNumberCallTypeAndUnknownName()
        {
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            tapic.ServiceOn = true;
            try
            {
                TAPIClass.Execute("ring 603123456 internal");
                Assert.True(TestSupport.WaitFor(() => tray.Form.Visible && tray.Text("lblCallerNumber") == "603123456"));
                Assert.Equal(res.GetString("UnknowName"), tray.Text("lblCallerName"));
                Assert.StartsWith(res.GetString("Internal") + " / InBound", tray.Text("lblCallType"));

                // HangUp returns only after the disconnect has been handled, so visibility can be
                // checked at once.
                HangUp();
                Assert.False(tray.Form.Visible);
            }
            finally
            {
                tapic.ServiceOn = false;
            }
        }

        [Fact]
        public void HandsetDial_ShowsCalledNumberInPopup()
        {
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            tapic.ServiceOn = true;
            try
            {
                // Simulates dialling 777 on the handset, which the form reports as an outbound
                // call.
                TAPIClass.Execute("dial 777");
                Assert.True(TestSupport.WaitFor(() => tray.Form.Visible && tray.Text("lblCallerNumber") == "777"));
                Assert.EndsWith("OutBound (InProgress)", tray.Text("lblCallType"));
                HangUp();
                Assert.False(tray.Form.Visible);
            }
            finally
            {
                tapic.ServiceOn = false;
            }
        }

        [Fact]
        public void MenuNumberBoxEnter_DialsKeepsContactNameInProgressAndHangUpButtonHidesPopup()
        {
            Support.GetMdbFile(true);
            // The contact is stored with the +420 prefix while "603 123 456" is typed, so the name
            // check below needs the lookup to match both forms of the number.
            CallLookupTests.AddContact("Jan Novak", "+420603123456");
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            string dialled = null;
            TAPICallEvent record = (call, sender) => dialled = call.CallCaller.PhoneNumber.RAW;
            tapic.onCallPreCreate += record;
            tapic.ServiceOn = true;
            try
            {
                tray.Form.Invoke(new Action(() =>
                {
                    tray.Get<ToolStripTextBox>("tsTxtPhoneNumber").Text = "603 123 456";
                    // The Enter key on the number box starts the dial.
                    Invoke("tsTxtPhoneNumber_KeyUp", new KeyEventArgs(Keys.Return));
                }));
                // No wait is needed: onCallPreCreate is raised while the key handler runs, and the
                // spaces have already been removed from "603 123 456".
                Assert.Equal("603123456", dialled);
                Assert.True(tray.Form.Visible);
                Assert.True(TestSupport.WaitFor(() => tray.Text("lblCallType").EndsWith("(InProgress)")));
                Assert.Equal("Jan Novak", tray.Text("lblCallerName"));

                tapic.ServiceOn = false;
                tray.Form.Invoke(new Action(() => Invoke("btnHide_Click", EventArgs.Empty)));
                Assert.False(tray.Form.Visible);
            }
            finally
            {
                tapic.onCallPreCreate -= record;
                tapic.ServiceOn = false;
                File.Delete(CallLookupTests.mdbFile);
            }
        }

        /// <summary>
        /// Clicks a menu item on the form's thread; a modal error box makes this fail after a
        /// timeout instead of hanging the test.
        /// </summary>
        private Exception Click(string handler)
        {
            // BeginInvoke keeps the test thread free, so a modal box opened by the handler
            // surfaces as a timeout instead of a hang.
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            tray.Form.BeginInvoke(new Action(() =>
            {
                // Exceptions from the handler reach this catch wrapped in
                // TargetInvocationException by reflection and are returned to the caller.
                try { Invoke(handler, EventArgs.Empty); }
                catch (Exception ex) { error = ex; }
                done.Set();
            }));
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)), handler + " did not return");
            return error;
        }

        [Fact]
        public void ResetTapiItem_RunsTcmsetup_KeepsServiceOffWithoutLicence_AndLineStillRings()
        {
            // A null result means the reset handler returned without throwing.
            Assert.Null(Click("tsmResetTapi_Click"));
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            try
            {
                Assert.False(tapic.ServiceOn);
                tapic.ServiceOn = true;
                TAPIClass.Execute("ring 603123456");
                Assert.True(TestSupport.WaitFor(() => tray.Form.Visible && tray.Text("lblCallerNumber") == "603123456"));
                HangUp();
                Assert.False(tray.Form.Visible);
            }
            finally
            {
                tapic.ServiceOn = false;
            }
        }

        [Fact]
        public void HelpItem_RunsBrowser()
        {
            Assert.Null(Click("tsmHelp_Click"));
        }

        /// <summary>
        /// Hangs up on the far side and waits until the form has handled the disconnect to its end,
        /// so that its DoEvents calls cannot run the next test's clicks in the middle.
        /// </summary>
        private void HangUp()
        {
            // The handler is attached before the hangup command so the disconnect event cannot be
            // missed.
            ManualResetEvent handled = new ManualResetEvent(false);
            TAPIEvent done = (info, sender) => handled.Set();
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            tapic.onDisconnected += done;
            TAPIClass.Execute("hangup");
            Assert.True(handled.WaitOne(TimeSpan.FromSeconds(10)));
            tapic.onDisconnected -= done;
        }

        private void Invoke(string handler, EventArgs e)
        {
            // Calls a private event handler with the form as sender; callers must already be on
            // the form thread.
            typeof(CTIfrmTray).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tray.Form, new object[] { tray.Form, e });
        }

        [Fact]
        public void DialOverIpc_PrefixesSwitchboardOnlyForExternalNumbers()
        {
            TAPIControl tapic = tray.Get<TAPIControl>("tapic");
            List<string> dialled = new List<string>();
            // In-progress events arrive on another thread, so the list is locked both here and
            // where it is read.
            TAPIProgressEvent record = (info, sender) => { lock (dialled) dialled.Add(info.get_CallInfoString(CALLINFO_STRING.CIS_CALLEDIDNUMBER)); };
            string popupInfo = null;
            // Captures the popup's info text at the moment the call is about to be created.
            TAPICallEvent popup = (call, sender) => popupInfo = tray.Text("lblInfo");
            tapic.onInProgress += record;
            tapic.onCallPreCreate += popup;
            tapic.ServiceOn = true;
            try
            {
                // "+420 603/123 456" becomes "0603123456": the country code and separators are
                // removed and 0 is put in front for an outside line.
                Assert.Equal("True", DialFromOtherProgram("+420 603/123 456"));
                Assert.True(TestSupport.WaitFor(() => { lock (dialled) return dialled.Contains("0603123456"); }));
                Assert.Equal(res.GetString("NotifyPickUpPhone"), popupInfo);
                HangUp();

                // 201 is treated as internal, so it is dialled as given, with no 0 in front.
                Assert.Equal("True", DialFromOtherProgram("201"));
                Assert.True(TestSupport.WaitFor(() => { lock (dialled) return dialled.Contains("201"); }));
                HangUp();
            }
            finally
            {
                tapic.onInProgress -= record;
                tapic.onCallPreCreate -= popup;
                tapic.ServiceOn = false;
            }
        }
    }

    /// <summary>
    /// Outside the tray fixture, and with tests run one at a time, no tray form is running when
    /// these tests run, so the dial reports False.
    /// </summary>
    public class DialComTests
    {
        [Fact]
        public void Dial_ReturnsFalse_WhenNoTrayProgramListens()
        {
            Assert.Equal("False", TrayFormTests.DialFromOtherProgram("603123456"));
        }
    }
}
