/*
 * Entry point of the tray client. It drops the process to idle priority and uses a named mutex to
 * allow a single instance. If another instance exists, the user can kill it and continue, or quit.
 * It then sets the culture from configuration, shows a splash screen for a single-user freeware
 * licence, and runs the tray form until it closes. The finally block releases the mutex.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
namespace CTI
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Idle priority class means this process gets CPU time only when other processes are
            // not using it.
            Process process = Process.GetCurrentProcess();
            if (process != null)
                process.PriorityClass = ProcessPriorityClass.Idle;
            Mutex mutex = null;
            try
            {
                bool initiallyOwned = true;
                bool createdNew = false;
                // createdNew is false when another process already created a mutex with this name,
                // and this thread then does not own it.
                mutex = new Mutex(initiallyOwned, "CTI Mutex", out createdNew);
                // Verify that singleton application isn't running
                DialogResult rc;
                // initiallyOwned is always true here, so the test reduces to createdNew.
                if (initiallyOwned && createdNew)
                { }
                else
                {
                    rc = MessageBox.Show("Na tomto poèítaèi již je aplikace CTI spuštìna.\n\n"
                        + "Chcete tuto aplikaci ukonèit a pokraèovat ve spuštìní?",
                        "CTI klient", MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation);
                    if (rc == DialogResult.Yes)
                    { // ukonci predosla instancia
                        KillCTI();
                    }
                    else
                        return;
                }
                // Version is set before the splash-screen check below compares it with MDB.
                License.Instance.Version = ProgramVersionEnum.MDB;
                // The culture name is read from the "Culture" config value. CurrentUICulture also
                // decides which localized CTIRes strings load, because CTIRes passes a null
                // culture unless it is set.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(Support.GetConfigValue("Culture"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Support.GetConfigValue("Culture")); 
                //zabezpeči zachovanie historických formátov dátumov, èasov . Inak bol použitý jazyk OS (anglický) a došlo k chybe pri ukladaní dátumu narodenia 
                // Enable Visual styles.
                Application.EnableVisualStyles();
                // This must run before any window is created, which is why it comes before the
                // splash screen and the tray form.
                Application.SetCompatibleTextRenderingDefault(false);
                if (License.Instance.NumberOfUsers == 1 && License.Instance.Version == ProgramVersionEnum.MDB && License.Instance.Customer.ToLower().Equals("freeware"))
                {
                    ShowSplashScreen();
                }
                // run main form
                CTIfrmTray frm = new CTIfrmTray();
                frm.Visible = false;
                Application.Run(frm);
            }
            finally
            {
                // Release singleton mutex
                if (mutex != null)
                {
                    try
                    {
                        // ReleaseMutex throws when this thread does not own the mutex, as on the
                        // path where createdNew was false, and the empty catch absorbs that.
                        mutex.ReleaseMutex();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Matches processes by the name "CTI" and skips only the current process by Id. Every
        /// other process with that name is killed.
        /// </summary>
        private static void KillCTI()
        {
            Process[] processList;
            // all processes with the same name   
            processList = Process.GetProcessesByName("CTI");
                
            foreach(Process p in processList)
            {
             // check if you have to kill
               if (Process.GetCurrentProcess().Id != p.Id)
               { // ukonci CTI ak je it
                 p.Kill(); 
               }
             
            }
        }

        static void ShowSplashScreen()
        {
            SplashScreenFrm frm = new SplashScreenFrm();
            // ShowDialog blocks, so the tray form is not created until the splash screen closes.
            frm.ShowDialog();
        }
    }
}
