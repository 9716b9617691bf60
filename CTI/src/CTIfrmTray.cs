/*
 * Runs a borderless, always-on-top popup and a tray icon that follow telephone calls on one
 * configured TAPI line, and offers CRM shortcuts for the current caller. The constructor
 * configures logging, opens an IPC remoting channel whose RemoteClass dial event lets other local
 * processes request a call, loads the license and builds the controls. The Load handler then calls
 * TapiInit, which creates the TAPIControl, subscribes its events and places the window. Each TAPI
 * event moves itself onto the UI thread, updates the shared m_call and passes it to status, which
 * fills the labels, sets the tray icon and shows or hides the popup. The tray menu dials a typed
 * number, resets or toggles the line and exits, while the buttons open CRM pages for m_call's
 * caller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Security.Principal;
using log4net.Repository;
using log4net.Config;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Collections;

using CTIrmt;

namespace CTI
{
	/// <summary>
	/// Hlavní třída programu, která obsahuje hlavní formulář a jeho chování.
	/// </summary>
	public class CTIfrmTray : System.Windows.Forms.Form
	{
        #region LOG

        /// <summary>
        /// Shared logger for this class; its output settings come from the
        /// XmlConfigurator.Configure call in the constructor.
        /// </summary>
        public static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


		/// <summary>
		/// Designer container that owns the tray icon, the context menu and the image list, so
		/// Dispose releases them together.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.NotifyIcon CTInotifyIcon;
		private System.Windows.Forms.ContextMenuStrip CTIcontextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem tsmExit;
		private System.Windows.Forms.ToolStripMenuItem tsmAbout;
		private System.Windows.Forms.ToolStripMenuItem tsmResetTapi;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblCallerNumber;
		private System.Windows.Forms.Label lblCallerTitle;
		private System.Windows.Forms.Label lblCallType;
		private System.Windows.Forms.Label lblCallerName;
		private System.Windows.Forms.Label lblCallerTitleName;
		private System.Windows.Forms.ImageList IconList;
		private System.Windows.Forms.Button btnDetailContact;
		private System.Windows.Forms.ToolStripTextBox tsTxtPhoneNumber;
        private System.Windows.Forms.ToolStripMenuItem tsmStartStop;
        /// <summary>
        /// License read once in the constructor: IsValid decides whether TapiInit turns the line
        /// service on and whether ChangeStatusIcon does anything, and Version decides whether
        /// ShowButtons shows any CRM buttons.
        /// </summary>
        private License m_license;
        /// <summary>
        /// Resource manager for the CTI.CTIRes strings, created after InitializeComponent; it
        /// supplies the menu texts and popup notices, while other texts go through
        /// CTI.CTIRes.ResourceManager.
        /// </summary>
        private System.Resources.ResourceManager LocRM;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btnNewActivity;
		private System.Windows.Forms.Button btnNewContact;
		private System.Windows.Forms.Button btnHide;
		private System.Windows.Forms.Label lblCalledNumber;
		private System.Windows.Forms.ToolStripMenuItem tsmHelp;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Call shown in the popup. It is set by tapic_onCallNotification, tapic_onCallPreCreate
        /// and DialPhone, and set to null on disconnect; the other TAPI handlers and the button
        /// handlers read its members directly, so they rely on one of those having set it first.
        /// </summary>
        private Call m_call;
        /// <summary>
        /// Line wrapper; TapiInit replaces it each time it runs, and ResetTapi and the Exit item
        /// dispose it.
        /// </summary>
        private TAPIControl tapic;
        private System.Globalization.CultureInfo m_cultureInfo;
        /// <summary>
        /// True once ShowForm has finished its fade-in and the popup is visible; ShowForm uses it
        /// to skip the fade, and HideForm clears it.
        /// </summary>
        private bool m_isFormShow;



		#region Construct or Dispose

		/// <summary>
		/// Releases everything held by the components container before the base form cleans up its
		/// own handle.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Builds the tray menu, the popup panel and its buttons; most texts, sizes and positions
        /// come from resources through ApplyResources. The popup has no border, no taskbar entry,
        /// stays on top and is slightly transparent, and the event lines here bind every menu item
        /// and button to the handlers further down.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CTI.CTIfrmTray));
            this.CTInotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.CTIcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsTxtPhoneNumber = new System.Windows.Forms.ToolStripTextBox();
            this.tsmStartStop = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmResetTapi = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmExit = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnHide = new System.Windows.Forms.Button();
            this.lblCalledNumber = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblCallerName = new System.Windows.Forms.Label();
            this.lblCallerTitleName = new System.Windows.Forms.Label();
            this.lblCallerNumber = new System.Windows.Forms.Label();
            this.lblCallerTitle = new System.Windows.Forms.Label();
            this.lblCallType = new System.Windows.Forms.Label();
            this.IconList = new System.Windows.Forms.ImageList(this.components);
            this.btnDetailContact = new System.Windows.Forms.Button();
            this.btnNewActivity = new System.Windows.Forms.Button();
            this.btnNewContact = new System.Windows.Forms.Button();
            this.CTIcontextMenuStrip.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // CTInotifyIcon
            // 
            resources.ApplyResources(this.CTInotifyIcon, "CTInotifyIcon");
            this.CTInotifyIcon.ContextMenuStrip = this.CTIcontextMenuStrip;
            // 
            // CTIcontextMenuStrip
            // 
            this.CTIcontextMenuStrip.AccessibleDescription = null;
            this.CTIcontextMenuStrip.AccessibleName = null;
            resources.ApplyResources(this.CTIcontextMenuStrip, "CTIcontextMenuStrip");
            this.CTIcontextMenuStrip.BackgroundImage = null;
            this.CTIcontextMenuStrip.Font = null;
            this.CTIcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsTxtPhoneNumber,
            this.tsmStartStop,
            this.tsmAbout,
            this.tsmResetTapi,
            this.tsmHelp,
            this.toolStripSeparator1,
            this.tsmExit});
            this.CTIcontextMenuStrip.Name = "CTIcontextMenuStrip";
            this.CTIcontextMenuStrip.ShowImageMargin = false;
            this.CTIcontextMenuStrip.Opened += new System.EventHandler(this.CTIcontextMenuStrip_Opened);
            // 
            // tsTxtPhoneNumber
            // 
            this.tsTxtPhoneNumber.AccessibleDescription = null;
            this.tsTxtPhoneNumber.AccessibleName = null;
            resources.ApplyResources(this.tsTxtPhoneNumber, "tsTxtPhoneNumber");
            this.tsTxtPhoneNumber.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tsTxtPhoneNumber.Margin = new System.Windows.Forms.Padding(3, 1, 1, 1);
            this.tsTxtPhoneNumber.MergeAction = System.Windows.Forms.MergeAction.Remove;
            this.tsTxtPhoneNumber.MergeIndex = 0;
            this.tsTxtPhoneNumber.Name = "tsTxtPhoneNumber";
            this.tsTxtPhoneNumber.Padding = new System.Windows.Forms.Padding(5, 2, 2, 2);
            this.tsTxtPhoneNumber.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tsTxtPhoneNumber_KeyUp);
            this.tsTxtPhoneNumber.Click += new System.EventHandler(this.tsTxtPhoneNumber_Click);
            // 
            // tsmStartStop
            // 
            this.tsmStartStop.AccessibleDescription = null;
            this.tsmStartStop.AccessibleName = null;
            resources.ApplyResources(this.tsmStartStop, "tsmStartStop");
            this.tsmStartStop.BackgroundImage = null;
            this.tsmStartStop.Name = "tsmStartStop";
            this.tsmStartStop.ShortcutKeyDisplayString = null;
            this.tsmStartStop.Click += new System.EventHandler(this.tsmStartStop_Click);
            // 
            // tsmAbout
            // 
            this.tsmAbout.AccessibleDescription = null;
            this.tsmAbout.AccessibleName = null;
            resources.ApplyResources(this.tsmAbout, "tsmAbout");
            this.tsmAbout.BackgroundImage = null;
            this.tsmAbout.Name = "tsmAbout";
            this.tsmAbout.ShortcutKeyDisplayString = null;
            this.tsmAbout.Click += new System.EventHandler(this.tsmAbout_Click);
            // 
            // tsmResetTapi
            // 
            this.tsmResetTapi.AccessibleDescription = null;
            this.tsmResetTapi.AccessibleName = null;
            resources.ApplyResources(this.tsmResetTapi, "tsmResetTapi");
            this.tsmResetTapi.BackgroundImage = null;
            this.tsmResetTapi.Name = "tsmResetTapi";
            this.tsmResetTapi.ShortcutKeyDisplayString = null;
            this.tsmResetTapi.Click += new System.EventHandler(this.tsmResetTapi_Click);
            // 
            // tsmHelp
            // 
            this.tsmHelp.AccessibleDescription = null;
            this.tsmHelp.AccessibleName = null;
            resources.ApplyResources(this.tsmHelp, "tsmHelp");
            this.tsmHelp.BackgroundImage = null;
            this.tsmHelp.Name = "tsmHelp";
            this.tsmHelp.ShortcutKeyDisplayString = null;
            this.tsmHelp.Click += new System.EventHandler(this.tsmHelp_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.AccessibleDescription = null;
            this.toolStripSeparator1.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // tsmExit
            // 
            this.tsmExit.AccessibleDescription = null;
            this.tsmExit.AccessibleName = null;
            resources.ApplyResources(this.tsmExit, "tsmExit");
            this.tsmExit.BackgroundImage = null;
            this.tsmExit.Name = "tsmExit";
            this.tsmExit.ShortcutKeyDisplayString = null;
            this.tsmExit.Click += new System.EventHandler(this.tsmExit_Click);
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.LightSteelBlue;
            this.panel1.BackgroundImage = null;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.btnHide);
            this.panel1.Controls.Add(this.lblCalledNumber);
            this.panel1.Controls.Add(this.lblInfo);
            this.panel1.Controls.Add(this.lblCallerName);
            this.panel1.Controls.Add(this.lblCallerTitleName);
            this.panel1.Controls.Add(this.lblCallerNumber);
            this.panel1.Controls.Add(this.lblCallerTitle);
            this.panel1.Controls.Add(this.lblCallType);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            // 
            // btnHide
            // 
            this.btnHide.AccessibleDescription = null;
            this.btnHide.AccessibleName = null;
            resources.ApplyResources(this.btnHide, "btnHide");
            this.btnHide.BackColor = System.Drawing.Color.Brown;
            this.btnHide.BackgroundImage = null;
            this.btnHide.FlatAppearance.BorderSize = 0;
            this.btnHide.Font = null;
            this.btnHide.ForeColor = System.Drawing.Color.White;
            this.btnHide.Name = "btnHide";
            this.btnHide.UseVisualStyleBackColor = false;
            this.btnHide.Click += new System.EventHandler(this.btnHide_Click);
            // 
            // lblCalledNumber
            // 
            this.lblCalledNumber.AccessibleDescription = null;
            this.lblCalledNumber.AccessibleName = null;
            resources.ApplyResources(this.lblCalledNumber, "lblCalledNumber");
            this.lblCalledNumber.Font = null;
            this.lblCalledNumber.Name = "lblCalledNumber";
            // 
            // lblInfo
            // 
            this.lblInfo.AccessibleDescription = null;
            this.lblInfo.AccessibleName = null;
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.Name = "lblInfo";
            // 
            // lblCallerName
            // 
            this.lblCallerName.AccessibleDescription = null;
            this.lblCallerName.AccessibleName = null;
            resources.ApplyResources(this.lblCallerName, "lblCallerName");
            this.lblCallerName.Font = null;
            this.lblCallerName.Name = "lblCallerName";
            // 
            // lblCallerTitleName
            // 
            this.lblCallerTitleName.AccessibleDescription = null;
            this.lblCallerTitleName.AccessibleName = null;
            resources.ApplyResources(this.lblCallerTitleName, "lblCallerTitleName");
            this.lblCallerTitleName.Font = null;
            this.lblCallerTitleName.Name = "lblCallerTitleName";
            // 
            // lblCallerNumber
            // 
            this.lblCallerNumber.AccessibleDescription = null;
            this.lblCallerNumber.AccessibleName = null;
            resources.ApplyResources(this.lblCallerNumber, "lblCallerNumber");
            this.lblCallerNumber.Font = null;
            this.lblCallerNumber.Name = "lblCallerNumber";
            // 
            // lblCallerTitle
            // 
            this.lblCallerTitle.AccessibleDescription = null;
            this.lblCallerTitle.AccessibleName = null;
            resources.ApplyResources(this.lblCallerTitle, "lblCallerTitle");
            this.lblCallerTitle.Font = null;
            this.lblCallerTitle.Name = "lblCallerTitle";
            // 
            // lblCallType
            // 
            this.lblCallType.AccessibleDescription = null;
            this.lblCallType.AccessibleName = null;
            resources.ApplyResources(this.lblCallType, "lblCallType");
            this.lblCallType.Name = "lblCallType";
            // 
            // IconList
            // 
            this.IconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("IconList.ImageStream")));
            this.IconList.TransparentColor = System.Drawing.Color.Transparent;
            this.IconList.Images.SetKeyName(0, "icon_16x16.ico");
            this.IconList.Images.SetKeyName(1, "accepted.ico");
            this.IconList.Images.SetKeyName(2, "ringing.ico");
            // 
            // btnDetailContact
            // 
            this.btnDetailContact.AccessibleDescription = null;
            this.btnDetailContact.AccessibleName = null;
            resources.ApplyResources(this.btnDetailContact, "btnDetailContact");
            this.btnDetailContact.BackColor = System.Drawing.Color.LightSteelBlue;
            this.btnDetailContact.BackgroundImage = null;
            this.btnDetailContact.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnDetailContact.ForeColor = System.Drawing.Color.Black;
            this.btnDetailContact.Name = "btnDetailContact";
            this.btnDetailContact.UseVisualStyleBackColor = false;
            this.btnDetailContact.Click += new System.EventHandler(this.btnDetailContact_Click);
            // 
            // btnNewActivity
            // 
            this.btnNewActivity.AccessibleDescription = null;
            this.btnNewActivity.AccessibleName = null;
            resources.ApplyResources(this.btnNewActivity, "btnNewActivity");
            this.btnNewActivity.BackColor = System.Drawing.Color.LightSteelBlue;
            this.btnNewActivity.BackgroundImage = null;
            this.btnNewActivity.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnNewActivity.Font = null;
            this.btnNewActivity.ForeColor = System.Drawing.Color.Black;
            this.btnNewActivity.Name = "btnNewActivity";
            this.btnNewActivity.UseVisualStyleBackColor = false;
            this.btnNewActivity.Click += new System.EventHandler(this.btnNewActivity_Click);
            // 
            // btnNewContact
            // 
            this.btnNewContact.AccessibleDescription = null;
            this.btnNewContact.AccessibleName = null;
            resources.ApplyResources(this.btnNewContact, "btnNewContact");
            this.btnNewContact.BackColor = System.Drawing.Color.LightSteelBlue;
            this.btnNewContact.BackgroundImage = null;
            this.btnNewContact.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnNewContact.Font = null;
            this.btnNewContact.ForeColor = System.Drawing.Color.Black;
            this.btnNewContact.Name = "btnNewContact";
            this.btnNewContact.UseVisualStyleBackColor = false;
            this.btnNewContact.Click += new System.EventHandler(this.btnNewContact_Click);
            // 
            // CTIfrmTray
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SteelBlue;
            this.BackgroundImage = null;
            this.ControlBox = false;
            this.Controls.Add(this.btnDetailContact);
            this.Controls.Add(this.btnNewActivity);
            this.Controls.Add(this.btnNewContact);
            this.Controls.Add(this.panel1);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CTIfrmTray";
            this.Opacity = 0.9;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.CTIfrmTray_Shown);
            this.Load += new System.EventHandler(this.CTIfrmTray_Load);
            this.CTIcontextMenuStrip.ResumeLayout(false);
            this.CTIcontextMenuStrip.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }



		#endregion

        /// <summary>
        /// True until the first Shown event, which hides the form so that starting the program does
        /// not leave the empty popup on screen.
        /// </summary>
        private bool FormIsStarting = true;
  
		/// <summary>
		/// Order matters here: the dial event and logging are set up before the IPC channel can
		/// deliver any requests, and LocRM is created only after the controls exist.
		/// </summary>
		public CTIfrmTray()
		{
            //nastavení jazyku aplikace
            m_cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;

            //nastavení zvonění linky přes IPC
            CTIrmt.RemoteClass.onDialNumber += new DialPhoneEvent(RemoteClass_onDialNumber);

            //konfigurace logování
            ILoggerRepository repository = log4net.LogManager.GetRepository(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Assembly);
            // Reads the log4net settings from the application's XML configuration into this
            // assembly's repository.
            XmlConfigurator.Configure(repository);

            //nastavení IPC
            IDictionary channelProperties = new Hashtable();
            // Fixed IPC port name that client processes must use to reach the RemoteClass
            // singleton.
            channelProperties["portName"] = "localhost:12345";
            // Limits connections to the account or group whose name matches the current Windows
            // user.
            channelProperties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Low filter level restricts the types the binary formatter will deserialize for
            // incoming remoting calls.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
            IpcChannel chan = new IpcChannel(channelProperties, null, serverProvider);
            ChannelServices.RegisterChannel(chan, false);
            // Publishes RemoteClass as a single shared instance under the URI "TestClass"; its
            // static onDialNumber event, subscribed above, sends each dial request to
            // RemoteClass_onDialNumber.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(CTIrmt.RemoteClass), "TestClass",
                                WellKnownObjectMode.Singleton);

            //načtení licence CTI
            m_license = License.Instance;

            //vykreslení form
			InitializeComponent();
            // Sets the width of the dial text box after the designer layout, which would otherwise
            // keep the size from resources.
            tsTxtPhoneNumber.Size = new System.Drawing.Size(95, 20);
            
            //Načtení řetězců
            LocRM = new System.Resources.ResourceManager("CTI.CTIRes", typeof(CTIfrmTray).Assembly);
        }

        /// <summary>
        /// Metoda voláná při vybírání čísla na IPC
        /// </summary>
        private void RemoteClass_onDialNumber(string phoneNumber, object sender)
        {
            // Remoting calls can arrive on a worker thread, so the handler re-invokes itself on
            // the UI thread and waits; the return stops the worker pass from dialing a second
            // time.
            if (this.InvokeRequired)
            {
                DialPhoneEvent me = new DialPhoneEvent(RemoteClass_onDialNumber);
                this.Invoke(me, new object[] { phoneNumber, sender });
                return;
            }

            DialPhone(phoneNumber);
        }

        private void CTIfrmTray_Load(object sender, System.EventArgs e)
        {
            #region Nastavení notifikační ikony

            // Startup notice shown in the tray while the line is being opened; the argument to
            // ShowBalloonTip is the timeout in milliseconds.
            CTInotifyIcon.BalloonTipText = CTI.CTIRes.ResourceManager.GetString("StartingTapi", m_cultureInfo);
            CTInotifyIcon.ShowBalloonTip(3000);

            #endregion
            
            #region Inicializace TAPI linek
            TapiInit();
            #endregion

            // Hiding and showing the tray icon again makes the shell redraw it with the icon that
            // TapiInit has just set.
            CTInotifyIcon.Visible = false;
            CTInotifyIcon.Visible = true;
        }

        /// <summary>
        /// Metoda inialicalizujici telefonni linku
        /// </summary>
        private void TapiInit()
        {
            // Any failure while creating or opening the line shows an error, leaves only About and
            // Exit usable, and returns before events, placement and license handling.
            try
            {

                tapic = new TAPIControl();
                // The line to open comes from the LineId configuration value.
                tapic.TAPIInit(Support.GetConfigValue("LineId"));


                // Each TAPI notification is routed to a handler below; all of them marshal to the
                // UI thread and work on m_call.
                tapic.onOffering += new TAPIEvent(tapic_onOffering);
                tapic.onCallNotification += new TAPIEvent(tapic_onCallNotification);
                tapic.onDisconnected += new TAPIEvent(tapic_onDisconnected);
                tapic.onInProgress += new TAPIProgressEvent(tapic_onInProgress);
                tapic.onConnected += new TAPIEvent(tapic_onConnected);
                tapic.onCallPreCreate += new TAPICallEvent(tapic_onCallPreCreate);
                tapic.onHeartBeatTick += new TAPIHeartBeatEvent(tapic_onHeartBeatTick);
             
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex, "TapiInit");
                ProgramOff(true);
                return;
            }

            // Logs the chosen line together with the number of addresses the control found.
            Log.Info("Program je spusten, aktivni linka je " + Support.GetConfigValue("LineId")
                + ". Pocet nalezenych linek v systemu je " + tapic.EnumStringAddress.Count.ToString());

            #region Zobrazeni okna formy v dolnim rohu

          
            // Places the popup 10 pixels from the bottom-right corner of the primary working area;
            // for example a 1920 by 1040 working area and a 300 by 150 form give Left 1610 and Top
            // 880.
            int width = Screen.PrimaryScreen.WorkingArea.Width;
            int height = Screen.PrimaryScreen.WorkingArea.Height;
            this.Left = width - Width - 10;
            this.Top = height - Height - 10;
          
            // Set again on every TapiInit, although only the first Shown event reads it.
            FormIsStarting = true;
            #endregion
            // A valid license starts the line service and enables dialing; otherwise the service
            // stays off and only About and Exit stay enabled.
            if (m_license.IsValid)
            {
                tapic.ServiceOn = true;
                ProgramOff(false);
            }
            else
            {
                tapic.ServiceOn = false;
                ProgramOff(true);
            }

            // Updates the tray icon and the start/stop text to match ServiceOn.
            ChangeStatusIcon();
        }

        #region TapiEvents
        /// <summary>
        /// TAPI HeartBeat
        /// </summary>
        /// <param name="state"></param>
        /// <param name="sender"></param>
        void tapic_onHeartBeatTick(TAPI3Lib.ADDRESS_STATE state, object sender)
        {
            // Heartbeat handler: an in-service line restores the normal icon and tooltip, and an
            // out-of-service line shows the stopped icon and, if HeartBeatAutoResetTAPI is "true"
            // in any letter case, reopens the line.
            if (this.InvokeRequired)
            {
                TAPIHeartBeatEvent me = new TAPIHeartBeatEvent(tapic_onHeartBeatTick);
                this.Invoke(me, new object[] { state, sender });
                return;
            }

            switch (state)
            {
                case TAPI3Lib.ADDRESS_STATE.AS_INSERVICE:
                    ChangeTrayIcon(IconState.Normal);
                    CTInotifyIcon.Text = "Talteria CTI 2.0";
                    break;
                case TAPI3Lib.ADDRESS_STATE.AS_OUTOFSERVICE:
                    ChangeTrayIcon(IconState.Stopped);
                    CTInotifyIcon.Text = "Talteria CTI 2.0 Offline";
                    if (Support.GetConfigValue("HeartBeatAutoResetTAPI").ToLower().Equals("true"))
                    {
                        // ResetTapi disposes this control and TapiInit builds a new one, so this
                        // handler is subscribed again on the new instance.
                        ResetTapi();
                    }
                    
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Metoda volana pri tapic_onCallPreCreate
        /// </summary>
        /// <param name="newCall"></param>
        void tapic_onCallPreCreate(Call newCall, object sender)
        {
            // Adopts a call object handed over before it is placed; the WaitingForHangUp state
            // makes status show the pick-up notice and the popup.
            if (this.InvokeRequired)
            {
                TAPICallEvent me = new TAPICallEvent(tapic_onCallPreCreate);
                this.Invoke(
                     me,
                     new object[] { newCall, sender });
                return;
            }

            m_call = newCall;
            m_call.CallState = CallStateEnum.WaitingForHangUp;
            status(m_call);
        }

        /// <summary>
        /// metoda volana pri prijeti telefonovani.
        /// </summary>
        /// <param name="callInfo"></param>
        void tapic_onConnected(TAPI3Lib.ITCallInfo callInfo, object sender)
        {
            if (this.InvokeRequired)
            {
                TAPIEvent me = new TAPIEvent(tapic_onConnected);
                this.Invoke(
                     me,
                    new object[] { callInfo, sender });
                return;
            }

            // Once connected, the remote party is the called number for outbound calls and the
            // caller number for inbound ones; it is normalized with InternationalAreaCode and
            // looked up in the database.
            m_call.CallState = CallStateEnum.Connected;


            if (m_call.CallDirection == CallDirectionEnum.OutBound)
            {
                m_call.CallCaller = new Caller(callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER), Support.GetConfigValue("InternationalAreaCode"));
                m_call.FindCallersInDB();
                m_call.GetFirstCaller();

            }
            else
            {
                m_call.CallCaller = new Caller(callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER), Support.GetConfigValue("InternationalAreaCode"));
                m_call.FindCallersInDB();
                m_call.GetFirstCaller();
            }
            // Logs both raw TAPI numbers next to the chosen one, so a direction mix-up is visible
            // in the log.
            Log.Info("TAPI onConected Event (" + m_call.CallCaller.PhoneNumber.RAW + ")");
            Log.Info("TAPI ONCONNECTED CallerNumber:" + callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER));
            Log.Info("TAPI ONCONNECTED CalleDNumber:" + callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER));
            status(m_call);
        }

        /// <summary>
        /// metoda volana pri prijeti TAPI TAPIPROGRESS EVENT
        /// </summary>
        /// <param name="callInfo"></param>
        void tapic_onInProgress(TAPI3Lib.ITCallInfo callInfo, object sender)
        {
            if (this.InvokeRequired)
            {
                TAPIProgressEvent me = new TAPIProgressEvent(tapic_onInProgress);
                this.Invoke(
                     me,
                    new object[] { callInfo, sender });
                return;
            }

            // Marks the current call as in progress and logs both raw numbers from TAPI before
            // refreshing the popup.
            m_call.CallState = CallStateEnum.InProgress;
            Log.Info("TAPI onInProgress Event (" + m_call.CallCaller.PhoneNumber.RAW + ")");
            Log.Info("TAPI ONCONNECTED CallerNumber:" + callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER));
            Log.Info("TAPI ONCONNECTED CalleDNumber:" + callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER));
            status(m_call);

        }

        /// <summary>
        /// metoda volana pri tapic_onDisonnected
        /// </summary>
        /// <param name="callInfo"></param>
        void tapic_onDisconnected(TAPI3Lib.ITCallInfo callInfo, object sender)
        {
            if (this.InvokeRequired)
            {
                TAPIEvent me = new TAPIEvent(tapic_onDisconnected);
                this.Invoke(
                     me,
                    new object[] { callInfo, sender });
                return;
            }

          
            // status must see the call in the Disconnected state to hide the popup and reset the
            // icon, which is why m_call is cleared only after it.
            m_call.CallState = CallStateEnum.Disconnected;
            Log.Info("TAPI onDisconected Event (" + m_call.CallCaller.PhoneNumber.RAW + ")");
            status(m_call);
            m_call = null;
            // Hides the hang-up button that DialPhone shows for calls dialed from this program.
            btnHide.Visible = false;

        }

        /// <summary>
        /// metoda volana pri tapic_onCallNotification
        /// </summary>
        /// <param name="callInfo"></param>
        void tapic_onCallNotification(TAPI3Lib.ITCallInfo callInfo, object sender)
        {
            if (this.InvokeRequired)
            {
                TAPIEvent me = new TAPIEvent(tapic_onCallNotification);
                this.Invoke(
                     me,
                     new object[] { callInfo, sender });
                return;
            }

            try
            {
                // Caller number read once, before the switch; only the offering branch uses it.
                string number =
                    callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLERIDNUMBER);

                switch (callInfo.CallState)
                {
                    // A call in progress is treated as outbound: a new Call is built from the
                    // called number and the popup opens with the ringing icon.
                    case TAPI3Lib.CALL_STATE.CS_INPROGRESS:

                        m_call = new Call(callInfo.get_CallInfoString(TAPI3Lib.CALLINFO_STRING.CIS_CALLEDIDNUMBER), Support.GetConfigValue("InternationalAreaCode"), CallDirectionEnum.OutBound);
                        m_call.CallState = CallStateEnum.InProgress;
                        status(m_call);
                        break;

                    // An offered call replaces m_call with a new inbound Call, is classified as
                    // Internal or External and is looked up in the database before the popup
                    // shows.
                    case TAPI3Lib.CALL_STATE.CS_OFFERING:

                        m_call = new Call(number, Support.GetConfigValue("InternationalAreaCode"), CallDirectionEnum.InBound);
                        // Origin value 2 marks the call Internal; any other value marks it
                        // External.
                        if (callInfo.get_CallInfoLong(TAPI3Lib.CALLINFO_LONG.CIL_ORIGIN) == 2)
                        {
                            m_call.CallType = CallTypeEnum.Internal;
                        }
                        else
                        {
                            m_call.CallType = CallTypeEnum.External;
                        }

                        m_call.CallState = CallStateEnum.Offering;
                        m_call.FindCallersInDB();
                        status(m_call);
                        Log.Info("TAPI onCallNotification Event (" + m_call.CallCaller.PhoneNumber.RAW + ")");
                         
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Rethrows with the same message and keeps the original exception as the inner
                // one.
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// metoda volana pri tapic_onOffering
        /// </summary>
        /// <param name="callInfo"></param>
        void tapic_onOffering(TAPI3Lib.ITCallInfo callInfo, object sender)
        {
            if (this.InvokeRequired)
            {
                TAPIEvent me = new TAPIEvent(tapic_onOffering);
                this.Invoke(me, new object[] { callInfo, sender });
                return;
            }          
            
            // Switches the existing call to Offering; m_call must already exist, usually from
            // tapic_onCallNotification.
            m_call.CallState = CallStateEnum.Offering;
            status(m_call);
        }
        #endregion

        #region GUI EVENTS
        /// <summary>
        /// Metoda pro výpis stavu hovoru.
        /// </summary>
        public void status(Call call)
        {
            // Clears the info line and fills the labels for every state, then chooses icon,
            // buttons and visibility by call state; states not listed only refresh the labels.
            try
            {
                this.lblInfo.Text = "";
                
                FillPhonesInfo(call);
                // Lets the new label texts paint before the icon change and fade-in below.
                Application.DoEvents();


                switch (call.CallState)
                {
                    case CallStateEnum.Disconnected:
                        // Clears m_call here as well, so a Disconnected call reaching status by
                        // any path ends the current call.
                        m_call = null;

                        HideForm();

                        ChangeTrayIcon(IconState.Normal);
                        break;
                    case CallStateEnum.Offering:
                        ChangeTrayIcon(IconState.Ringing);

                        ShowButtons(call.NumberState);

                        ShowForm();

                        break;

                    case CallStateEnum.Connected:
                        // Rewrites the type label after connecting, for example "External /
                        // InBound (Connected)", where the first part is the localized text stored
                        // under the call type's enum name.
                        lblCallType.Text = string.Format("{0} / {1} ({2})",
                                CTI.CTIRes.ResourceManager.GetString(call.CallType.ToString(), m_cultureInfo),
                                call.CallDirection.ToString(),
                                call.CallState.ToString());

                        ChangeTrayIcon(IconState.Accepted);
                        break;

                    case CallStateEnum.InProgress:
                        ChangeTrayIcon(IconState.Ringing);
                        ShowButtons(call.NumberState);

                        ShowForm();

                        break;

                    // Calls in WaitingForHangUp also get a notice asking the user to pick up the
                    // phone.
                    case CallStateEnum.WaitingForHangUp:
                        lblInfo.Text = LocRM.GetString("NotifyPickUpPhone", m_cultureInfo);

                        ChangeTrayIcon(IconState.Ringing);
                        ShowButtons(call.NumberState);

                        ShowForm();

                        break;
                    default:
                        break;
                }

                Application.DoEvents();
                this.Refresh();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Metoda naplní informace o volajícím a hovoru v GUI formu.
        /// </summary>
        private void FillPhonesInfo(Call call)
        {
            // The caller name starts as the "UnknowName" resource text and is replaced only when
            // the database lookup returned a caller.
            lblCallerNumber.Text = call.CallCaller.PhoneNumber.RAW;
            lblCallerName.Text = CTI.CTIRes.ResourceManager.GetString("UnknowName", m_cultureInfo);
            lblCallType.Text = string.Format("{0} / {1} ({2})",
                CTI.CTIRes.ResourceManager.GetString(call.CallType.ToString(), m_cultureInfo),
                call.CallDirection.ToString(),
                call.CallState.ToString());

            Caller c = call.GetFirstCaller();
            if (c != null)
            {
                // The first match also becomes the call's CallCaller, so the CRM buttons later
                // work with that record's Id.
                call.CallCaller = c;
                lblCallerName.Text = c.Name;
            }

        }

        /// <summary>
        /// Metoda starající se o vypnutí programu.
        /// </summary>
        private void tsmExit_Click(object sender, System.EventArgs e)
        {
            // Closes the line before the tray objects are released and the message loop ends.
            tapic.Dispose();
            // The tray icon and the menu's text box are disposed here, not left to finalizers that
            // run after the display connection has closed.
            CTInotifyIcon.Dispose();
            tsTxtPhoneNumber.Dispose();
            Application.Exit();
        }

        /// <summary>
        /// Metoda povolí tlačitka podle stavu čítají Caller.
        /// </summary>
        private void ShowButtons(PhoneNumberState numberState)
        {
            // All three buttons are hidden first, so buttons from the previous call never stay
            // visible.
            btnDetailContact.Visible = false;
            btnNewActivity.Visible = false;
            btnNewContact.Visible = false;

            //pokud je verze Lite, jen se využívají standardní tlačítka
            if (m_license.Version != ProgramVersionEnum.CRM)
            {
                return;
            }

            //pokud je verze CRM, zobraz tlačítka podle stavu volaného čísla
            switch (numberState)
            {
                // A known number offers its contact detail and a new activity.
                case PhoneNumberState.IsInDB:
                    btnDetailContact.Visible = true;
                    btnNewActivity.Visible = true;
                    break;
                // An unknown number offers a new contact and a new activity.
                case PhoneNumberState.IsNotInDB:
                    btnNewContact.Visible = true;
                    btnNewActivity.Visible = true;
                    break;

                // A number in the Invisible state gets the same buttons as an unknown one.
                case PhoneNumberState.Invisible:
                    btnNewContact.Visible = true;
                    btnNewActivity.Visible = true;
                    break;
                default:
                    break;
            }
        }

        #endregion
        #region TSM Menu

        /// <summary>
        /// Metoda starající se o znovu zabrání zvedané linky
        /// </summary>
        private void tsmResetTapi_Click(object sender, System.EventArgs e)
        {
            ResetTapi();

        }

        /// <summary>
        /// metoda pro pobrání linky
        /// </summary>
        private void ResetTapi()
        {

            // Long notice, 30000 milliseconds, that stays up while the line is being reopened.
            CTInotifyIcon.BalloonTipText = CTI.CTIRes.ResourceManager.GetString("NotifyResetingTapi", m_cultureInfo);
            CTInotifyIcon.ShowBalloonTip(30000);

            ChangeTrayIcon(IconState.Stopped);
            // The service is switched off before the control is disposed, so ChangeStatusIcon
            // reports a stopped line if the reset fails.
            tapic.ServiceOn = false;

            try
            {
                tapic.Dispose();
                // Support.RestartTapiLine receives the TelephonyService configuration value before
                // TapiInit opens the line again.
                Support.RestartTapiLine(Support.GetConfigValue("TelephonyService"));
                // TapiInit creates a new control and subscribes its events; if it fails, it shows
                // its own error and disables dialing.
                TapiInit();
            }
            catch (Exception ex)
            {
                // An error from any step is shown in a message box, and the steps after it in the
                // try block do not run.
                ShowErrorMessage(ex, "Reser TAPI");
            }
            
            // Refreshes the icon and menu text, then re-shows the tray icon so the new icon
            // appears.
            ChangeStatusIcon();
            CTInotifyIcon.Visible = false;
            CTInotifyIcon.Visible = true;

            Application.DoEvents();
        }

        #endregion

        #region Hide/Show GUI Form


        /// <summary>
        /// Metoda skrývající form.
        /// </summary>
        private void HideForm()
        {
            this.Hide();
            m_isFormShow = false;
        }

        /// <summary>
        /// Metoda zobrazující form
        /// </summary>
        private void ShowForm()
        {
            // If the popup is already visible, it is only brought to full opacity, with no second
            // fade.
            if (m_isFormShow == true)
            {
                this.Opacity = 1;
                this.Show();
                return;
            }
            
            this.Opacity = 0;
            this.Show();

            // Fades in by steps of 0.05 with a 10 ms pause, about 22 steps; DoEvents repaints the
            // window between steps.
            for (double i = 0; i < 1.1; i=i + 0.05)
            {
                this.Opacity = i;
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();
            }

            m_isFormShow = true;
        }

        /// <summary>
        /// The first Shown event hides the form, so the popup appears only when a call arrives.
        /// </summary>
        private void CTIfrmTray_Shown(object sender, System.EventArgs e)
        {
            if (FormIsStarting == true)
            {
                HideForm();
                FormIsStarting = false;
            }
        }
        #endregion

        #region Button Events
        /// <summary>
        /// Metoda pro BUTTON - Detail volajícího
        /// </summary>
        private void btnDetailContact_Click(object sender, System.EventArgs e)
        {
            // Opens the CRM detail page for the caller's Id in a new browser process; the button
            // is visible only while m_call has a matched caller.
            System.Diagnostics.Process.Start("iexplore.exe", Support.GetCRMOpenPersonDetailUrl(this.m_call.CallCaller.Id.ToString()));
        }
        #endregion


        #region Wanted Numbers Methods/Events
        /// <summary>
        /// Event volaný při eventu [ENTER] v textboxu v context menu k volání na číslo.
        /// </summary>
        private void tsTxtPhoneNumber_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            //zachytnutí stisknutí klávesy enter
            if (e.KeyCode == Keys.Return)
            {
                //uzavři contextmenuStrip
                this.CTIcontextMenuStrip.Hide();

                // An empty box is not dialed; the gray hint written when the menu opens is cleared
                // only when the box is clicked.
                if (tsTxtPhoneNumber.Text != string.Empty)
                {
                    try
                    {
                        //zavolej číslo
                        DialPhone(tsTxtPhoneNumber.Text);

                    }
                    catch (Exception ex)
                    {
                        ShowErrorMessage(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Metoda volání na číslo
        /// </summary>
        private void DialPhone(string phoneNumber)
        {
            // Errors are handled inside this method, so callers such as the IPC handler get no
            // exception.
            try
            {
                //validace čísla a doplnění mezinárodní předvolby
                phoneNumber = Support.ValidatePhoneNumber(phoneNumber, Support.GetConfigValue("InternationalAreaCode"));

                //nastavení typu volání
                CallTypeEnum type;
                // A number whose length after ValidatePhoneNumber equals InternalCallNumberLength
                // is Internal; for example, with a length of 3, "123" is Internal and a longer
                // number is External.
                if (phoneNumber.Length == Convert.ToInt32(Support.GetConfigValue("InternalCallNumberLength")))
                {
                    type = CallTypeEnum.Internal;
                }
                else
                {
                    type = CallTypeEnum.External;
                }

                // The control places the call using the switchboard and international area codes
                // and returns the Call that becomes m_call.
                m_call = tapic.CreateCall(phoneNumber, Support.GetConfigValue("SwitchBoardAreaCode"), Support.GetConfigValue("InternationalAreaCode"), type);

                // The hang-up button is shown as soon as the call is placed, before the database
                // lookup.
                btnHide.Visible = true;
                m_call.FindCallersInDB();
                // The first match becomes the caller only if the lookup found at least one record.
                if (m_call.KnowCallers.Count > 0)
                {
                    m_call.CallCaller = m_call.GetFirstCaller();
                }
            }
            catch (Exception ex)
            {
                // A failed dial shows a localized tray balloon and is logged together with the
                // number that was passed in.
                ShowBaloonTip(CTI.CTIRes.ResourceManager.GetString("DialPhoneErrorTitle", m_cultureInfo),
                                CTI.CTIRes.ResourceManager.GetString("DialPhoneError", m_cultureInfo));
                Log.Error("DialPhone error: phoneNumber(" + phoneNumber + ")", ex);
            }
        }

        /// <summary>
        /// Metoda vypisuje baloon tipy ve SYSTRAY.
        /// </summary>
        /// <param name="title">Nadpis Tip notifikace</param>
        /// <param name="message">text zpravy Tip notifikace</param>
        private void ShowBaloonTip(string title, string message)
        {
            // Title and text are set on the shared tray icon, so each call replaces the previous
            // balloon's content.
            CTInotifyIcon.BalloonTipTitle = title;
            CTInotifyIcon.BalloonTipText = message;
            CTInotifyIcon.ShowBalloonTip(3000);
        }

        /// <summary>
        /// Metoda změní stav textboxu v context menu k volání na číslo.
        /// </summary>
        private void CTIcontextMenuStrip_Opened(object sender, System.EventArgs e)
        {
            // Shows a gray hint text each time the menu opens; tsTxtPhoneNumber_Click clears it
            // and switches to black text.
            this.tsTxtPhoneNumber.ForeColor = System.Drawing.Color.Gray;
            this.tsTxtPhoneNumber.Text = LocRM.GetString("NotifyTypePhoneNumber", m_cultureInfo);
        }
        #endregion

        #region NotifyIcon Methods/Events
        /// <summary>
        /// Metoda která změní ikonu v system tray.
        /// </summary>
        /// <param name="state">Stav ikony</param>
        private void ChangeTrayIcon(IconState state)
        {
            // Loads the icon for the state from the file path Support.GetIconPath returns, and
            // disposes the old icon only after the new one is assigned.
            System.Drawing.Icon oldIcon = this.CTInotifyIcon.Icon;
            this.CTInotifyIcon.Icon = new System.Drawing.Icon(Support.GetIconPath(state));
            if (oldIcon != null)
                oldIcon.Dispose();
            Application.DoEvents();
        }

        /// <summary>
        /// Event pro Vypnout/Zapnout program v context menu nás system tray icon.
        /// </summary>
        private void tsmStartStop_Click(object sender, System.EventArgs e)
        {
            // Flips the service flag, then lets ChangeStatusIcon update the icon and the menu text
            // to match.
            if (tapic.ServiceOn)
            {
                tapic.ServiceOn = false;
            }
            else
            {
                tapic.ServiceOn = true;
            }

            ChangeStatusIcon();
        }

        /// <summary>
        /// Mletoda starající se o změnu ikony.
        /// </summary>
        private void ChangeStatusIcon()
        {
            // Without a valid license the icon and menu text are left unchanged.
            if (!m_license.IsValid)
            {
                return;
            }

            if (!tapic.ServiceOn)
            {
                ChangeTrayIcon(IconState.Stopped);
                tsmStartStop.Text = LocRM.GetString("NotifyMenuStart", m_cultureInfo);
            }
            else
            {
                ChangeTrayIcon(IconState.Normal);
                tsmStartStop.Text = LocRM.GetString("NotifyMenuStop", m_cultureInfo);
            }
        }

        /// <summary>
        /// Metoda volána při pokusu o kliknutí libovolným myšítkem do textboxu na zadáni
        /// volaného telefonního čísla.
        /// </summary>
        private void tsTxtPhoneNumber_Click(object sender, System.EventArgs e)
        {
            // Clicking the box removes the gray hint so the user can type a number.
            this.tsTxtPhoneNumber.Clear();
            this.tsTxtPhoneNumber.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// Metoda starající se o dialog s info o programu.
        /// </summary>
        private void tsmAbout_Click(object sender, System.EventArgs e)
        {
            // Places the About dialog in the bottom-right corner, like the popup, and disposes it
            // after it closes.
            int width = Screen.PrimaryScreen.WorkingArea.Width;
            int height = Screen.PrimaryScreen.WorkingArea.Height;
            AboutFrm f = new AboutFrm(m_license);
            f.Left = width - f.Width - 10;
            f.Top = height - f.Height - 10;
            f.ShowDialog();
            f.Close();
            f.Dispose();
        }
        #endregion

        /// <summary>
        /// Metoda otevírá okno IE s formulářem k vytvoření nového contactu v CRM.
        /// </summary>
        private void btnNewContact_Click(object sender, System.EventArgs e)
        {
            // Opens the CRM new-contact form in a new browser process with the caller's raw
            // number.
            System.Diagnostics.Process.Start("iexplore.exe", Support.GetCRMNewPersonUrl(this.m_call.CallCaller.PhoneNumber.RAW));
        }

        private void btnNewActivity_Click(object sender, System.EventArgs e)
        {
            string activityId = string.Empty;

            // The activity type comes from configuration, with one value for inbound calls and
            // another for outbound calls.
            if (m_call.CallDirection == CallDirectionEnum.InBound)
            {
                activityId = Support.GetConfigValue("CRMNewActivityInBoundId");
            }
            else
            {
                activityId = Support.GetConfigValue("CRMNewActivityOutBoundId");
            }

            // With a matched caller the new activity is linked to that contact's Id; otherwise the
            // plain new-activity form opens.
            if (this.m_call.CallCaller != null)
            {
                System.Diagnostics.Process.Start("iexplore.exe", Support.GetCRMNewActivityUrlWithContact(this.m_call.CallCaller.Id.ToString(), activityId));
            }
            else
            {
               System.Diagnostics.Process.Start("iexplore.exe", Support.GetCRMNewActivityUrl(activityId));
            }
        }

        #region Form and Program Help Methods


        /// <summary>
        /// Metoda která povoluje a zakazuje funkcionalitu přihlášení a odhlášení programu.
        /// </summary>
        /// <param name="state"></param>
        private void ProgramOff(bool state)
        {
            // True disables start/stop and the dial box; About and Exit remain enabled in both
            // cases.
            if (state == true)
            {
                this.tsmAbout.Enabled = true;
                this.tsmStartStop.Enabled = false;
                this.tsTxtPhoneNumber.Enabled = false;
                this.tsmExit.Enabled = true;
            }
            else
            {
                this.tsmAbout.Enabled = true;
                this.tsmStartStop.Enabled = true;
                this.tsTxtPhoneNumber.Enabled = true;
                this.tsmExit.Enabled = true;
            }
        }

        /// <summary>
        /// Metoda starající se o požazování chyb.
        /// </summary>
        /// <param name="ex">Ziskané exception</param>
        private void ShowErrorMessage(Exception ex, string source)
        {
            // Puts the source in parentheses before the message, for example "(TapiInit)" followed
            // by the exception text, under a localized title.
            MessageBox.Show("(" + source + ")" +  ex.Message, CTI.CTIRes.ResourceManager.GetString("ErrorMessageTitle", m_cultureInfo), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Metoda starající se o požazování chyb.
        /// </summary>
        /// <param name="ex">Ziskané exception</param>
        private void ShowErrorMessage(Exception ex)
        {
            // Uses a fixed "Not source" label when the caller names no source.
            ShowErrorMessage(ex, "Not source");
        }



        #endregion

        private void btnHide_Click(object sender, EventArgs e)
        {
            // Hangs up the call placed through DialPhone; tapic_onDisconnected then clears m_call
            // and hides this button.
            tapic.DisconnectCreatedCall();
        }

        private void tsmHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page for the current culture in a new browser process.
            System.Diagnostics.Process.Start("iexplore.exe", Support.GetHelpUrl(m_cultureInfo));
        }


	}
}
