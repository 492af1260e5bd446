/*
 * Runs the start-up sequence from a splash form's timer: after five seconds it checks for
 * administrator rights, stops the site builder service if its named mutex exists, then holds that
 * mutex itself while the main console runs as a modal dialog. When the console closes the mutex is
 * released and the service restarted, but only if it had been running. The lock, unlock, stop and
 * start helpers log failures and return false instead of throwing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Threading;
using System.ServiceProcess;

namespace shConsole
{
    /// <summary>
    /// Summary description for StartupForm.
    /// </summary>
    public class StartupForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;

        public StartupForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 33);
            this.label1.TabIndex = 0;
            this.label1.Text = "Copyright © 2001-9 Contoso Systems Ltd, all rights reserved.";
            this.label1.UseWaitCursor = true;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 5000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // StartupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::shConsole.Properties.Resources.Console;
            this.ClientSize = new System.Drawing.Size(399, 198);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "StartupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.UseWaitCursor = true;
            this.ResumeLayout(false);

        }
        #endregion

        private shLib shared = new shLib();
        /// <summary>
        /// Owned from LockSiteBuilder until UnlockSiteBuilder; a mutex must be released by the
        /// thread that acquired it, which holds because both calls run inside the same tick
        /// handler.
        /// </summary>
        private System.Threading.Mutex mutex;
        private string mutexName = "Global\\site_builder";
        private string SiteBuilderName = "systemhound site builder";

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            bool WasRunning = true;
            // Disabled first so the handler runs once; ShowDialog below runs a message loop in
            // which a still-enabled timer would tick again and re-enter here.
            timer1.Enabled=false;

            // Ensure running as admin!
            if (!IsAnAdministrator()) {
                MessageBox.Show("The systemhound console must be run using Local Administrator privileges!");
                Close();
                return;
            }

            // Try open the global lib mutext
            if (!SiteBuilderRunning()) {
                WasRunning = false;
            } else {

                // Shut down the site builder
                if (!StopSiteBuilder()) {
                    MessageBox.Show("Failed to stop the systemhound site builder service!");
                    Close();
                    return;
                }
            }

            // Stop the site builder using the mutex, just in case StopSiteBuilder took too long.
            LockSiteBuilder();

            // Hide the console and run the main console
            this.Hide();
            // The console runs modally on this thread while the mutex is held, so this handler
            // only continues after the console closes.
            shConsole StartForm = new shConsole();
            StartForm.ShowDialog();
            UnlockSiteBuilder();

            // Start the site builder
            if ((WasRunning)&&(!StartSiteBuilder()))
            {
                MessageBox.Show("Failed to restart the systemhound site builder service!");
            }
            // finish
            Close();
        }
        /// <summary>
        /// Treats the existence of the named mutex as the service running: OpenExisting throws when
        /// no such mutex exists, and the opened handle is closed at once. Any failure, including
        /// denied access, counts as not running.
        /// </summary>
        private bool SiteBuilderRunning()
        {
            try
            {
                Mutex.OpenExisting(mutexName).Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        //Prevent access to the website builder (the systemhound site builder service), while the systemhound console is running.
        private bool LockSiteBuilder()
        {
            try
            {
                // Creates or opens the named mutex without taking ownership, then WaitOne, which
                // has no timeout, blocks this thread until any other holder releases it.
                mutex = new Mutex(false, mutexName);
                mutex.WaitOne();
                return true;
            }
            catch (Exception e)
            {
                shared.LogError("LockSiteBuilder", e.Message, "systemhound failure");
                return false;
            }
        }

        private bool UnlockSiteBuilder()
        {
            try
            {
                // ReleaseMutex must come before Close; it throws when this thread does not own the
                // mutex, and that is logged.
                mutex.ReleaseMutex();
                mutex.Close();
                return true;
            }
            catch (Exception e)
            {
                shared.LogError("UnlockSiteBuilder", e.Message, "systemhound failure");
                return false;
            }
        }

        private bool StopSiteBuilder()
        {
            // Stop sends the stop request and returns without waiting for the Stopped state.
            ServiceController sc = new ServiceController(SiteBuilderName);
            try
            {
                sc.Stop();
                return true;
            }
            catch (Exception e)
            {
                shared.LogError("StopSiteBuilder", e.Message, "systemhound failure");
                return false;
            }
        }

        private bool StartSiteBuilder()
        {
            // Names the local machine explicitly with "."; Start also returns without waiting for
            // the Running state.
            ServiceController sc = new ServiceController();
            sc.MachineName = ".";
            sc.ServiceName = SiteBuilderName;
            try
            {
                sc.Start();
                return true;
            }
            catch (Exception e)
            {
                shared.LogError("StartSiteBuilder", e.Message, "systemhound failure");
                return false;
            }
        }

        private bool IsAnAdministrator()
        {
            // Checks the current process token, so under UAC an administrator account running
            // without elevation is not in the role.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
