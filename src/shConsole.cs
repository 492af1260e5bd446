/*
 * Hosts local HTML maintenance pages in a WebBrowser and serves as their back end: the form is
 * exposed to page script, which calls its public methods to open dialogs or pass script-statement
 * strings to native exports in shConsole.dll. Page links using the event: scheme are caught in
 * Navigating and turned into page changes, log viewing, tool launches, the license dialog or
 * closing. On load the form first makes sure three site data files exist, copying them from
 * templates, and closes if that fails. Main starts the splash form, which shows this form modally.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Security.Principal;


namespace shConsole
{
    public class shConsole : System.Windows.Forms.Form
    {
        private System.Windows.Forms.WebBrowser wb1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private shLib shared = new shLib();

        public shConsole()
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
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Native exports use stdcall and receive strings as ANSI (LPStr) and flags as 4-byte BOOL;
        /// the DLL is located and loaded on the first call, so a missing DLL surfaces only then, as
        /// DllNotFoundException.
        /// </summary>
        [DllImport("shConsole.dll", CallingConvention =CallingConvention.StdCall)]
        public static extern void HideSoftwareInMasterSoftware([MarshalAs(UnmanagedType.LPStr)]string GUIDSoftware, [MarshalAs(UnmanagedType.Bool)] bool HideSoftware);
        [DllImport("shConsole.dll", CallingConvention =CallingConvention.StdCall)]
        public static extern void LicenseApplication([MarshalAs(UnmanagedType.LPStr)]string LicenseString, [MarshalAs(UnmanagedType.Bool)]bool ResetFile);
        [DllImport("shConsole.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GroupApplication([MarshalAs(UnmanagedType.LPStr)]string GroupString, [MarshalAs(UnmanagedType.Bool)]bool ResetFile);
        [DllImport("shConsole.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void BlacklistMachine([MarshalAs(UnmanagedType.LPStr)]string BlacklistString, [MarshalAs(UnmanagedType.Bool)]bool ResetFile);
        [DllImport("shConsole.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteMachine([MarshalAs(UnmanagedType.LPStr)]string GUIDMachine);
        [DllImport("shConsole.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void RebuildGroupFiles();
        
        
        /// <summary>
        /// Calls the SetNewGroup function defined in the loaded page's script, with the number and
        /// name as its arguments.
        /// </summary>
        public bool DoSetNewGroup(int ApplicationNumber, string GroupName)
        {
            wb1.Document.InvokeScript("SetNewGroup", new object[] {ApplicationNumber, GroupName});
            return true;
        }
        public bool ReloadSoftware()
        {
            wb1.Refresh();
            return true;
        }
        public bool DoDeleteMachine(string MachineGUID, string MachineName)
        {
            DeleteMachine(MachineGUID);
            return true;
        }
        public bool DoApplicationProperties(string ApplicationGUID, string ApplicationName, string ApplicationCategory)
        {
            ApplicationProperties newproperties = new ApplicationProperties(this);
            newproperties.Application = ApplicationName;
            newproperties.GUID = ApplicationGUID;
            newproperties.Type = ApplicationCategory;
            newproperties.ShowDialog();
            return true;
        }
        public bool DoBlacklistMachine(string MachineGUID, string MachineName, bool ResetFile)
        {
            // Builds one script statement: GUID 1234 gives four spaces then BlackList("{1234}");
            // the braces are added here and the GUID is not escaped.
            string piece = "    BlackList(\"{"+MachineGUID+"}\");";
            BlacklistMachine(piece, ResetFile);
            return true;
        }
        public bool DoHideApplication(string ApplicationGUID, string ApplicationName)
        {
            HideSoftwareInMasterSoftware(ApplicationGUID, true);
            return true;
        }
        public bool DoUnhideApplication(string ApplicationGUID, string ApplicationName)
        {
            HideSoftwareInMasterSoftware(ApplicationGUID, false);
            return true;
        }
        public bool DoLicenseApplication(string ApplicationGUID, string ApplicationName, int ApplicationCount, bool ResetFile)
        {
            // Example: GUID G1, name Word and count 5 give four spaces then License("G1", "Word",
            // "5"); only the name is escaped, and the count is written as a quoted string.
            string piece = "    License(\""+ApplicationGUID+"\", \""+shared.EscapeScriptString(ApplicationName)+"\", \""+ApplicationCount+"\");";
            LicenseApplication(piece,ResetFile);
            return true;
        }
        /// <summary>
        /// Newline-terminated list of the distinct group names added since the last ResetFile call,
        /// such as "Office\nTools\n".
        /// </summary>
        public string AddToFormGroupList = "";
        public bool DoAddSoftwareToGroup(string ApplicationName, string GroupName, bool ResetFile)
        {
            // A ResetFile call starts a new batch, so the list is cleared before this call's name
            // is added.
            if (ResetFile)
            {
                AddToFormGroupList= "";
            }            
            string piece;
            if (GroupName != "<none>")
            {
                piece = "  GroupDefinition(\"" + shared.EscapeScriptString(ApplicationName) + "\", \"" + shared.EscapeScriptString(GroupName) + "\");";
                // The leading newline makes every entry newline-delimited on both sides, so only
                // whole names match: with list "Office\n", Off searches for \nOff\n, is not found
                // and is added, while Office is found and skipped.
                if (("\n" + AddToFormGroupList).IndexOf("\n" + GroupName + "\n") == -1)
                {
                    AddToFormGroupList += GroupName + "\n";
                }
            }
            else
            {
                piece = "";
            }
            GroupApplication(piece, ResetFile);
            return true;
        }
        public bool DoApplicationGroup(string ApplicationName, int ApplicationNumber, string CurrentGroup)
        {
            AddToGroupForm newgroup = new AddToGroupForm(this);
            newgroup.ApplicationName = ApplicationName;
            // The application number travels to the dialog as a string in Tag; this method returns
            // false, where the other handlers return true.
            newgroup.Tag = ApplicationNumber.ToString();
            newgroup.StartGroup = CurrentGroup;
            newgroup.ShowDialog();
            return false;
        }
        public bool UpdateMachineNotes(string GUID, string MachineName)
        {
            NotesForm newnotes = new NotesForm();
            // Padded with spaces like the default caption, e.g. " Machine notes for PC1 ".
            newnotes.NotesTitle = " Machine notes for "+MachineName+" ";
            newnotes.MachineName = MachineName;
            newnotes.GUID = GUID;
            newnotes.ShowDialog();
            return true;
        }
        public bool DoRebuildGroupFiles()
        {
            RebuildGroupFiles();
            return true;
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(shConsole));
            this.wb1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            this.wb1.Location = new System.Drawing.Point(191, 117);
            this.wb1.MinimumSize = new System.Drawing.Size(20, 20);
            this.wb1.Name = "wb1";
            this.wb1.Size = new System.Drawing.Size(250, 250);
            this.wb1.TabIndex = 1;
            this.wb1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.wb1_Navigating);
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(484, 408);
            this.Controls.Add(this.wb1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "shConsole";
            this.Text = "shConsole";
            this.Load += new EventHandler(this.shConsole_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // The splash form is the main form of the message loop and shows this console as a
            // modal dialog, so the process ends when the splash form closes.
            Application.Run(new StartupForm());
        }

        private void shConsole_Load(object sender, System.EventArgs e)
        {
            // Runs before sizing and navigation, so a missing data file closes the window before
            // any page loads.
            if (!CheckSystemhoundFiles()) {
                Close();
                return;
            }

            // Sets a fixed 846-pixel width and the primary screen's working height less 20 pixels;
            // the browser takes 840 pixels of that width.
            SetBounds(0, 0, 846, Screen.PrimaryScreen.WorkingArea.Height - 20);
            CenterToScreen();

            wb1.SetBounds(0, 0, 840, Screen.PrimaryScreen.WorkingArea.Height - 20);
            wb1.AllowWebBrowserDrop = false;
            wb1.IsWebBrowserContextMenuEnabled = false;
            wb1.WebBrowserShortcutsEnabled = false;
            // Exposes this form's public members to page script as window.external, which is how
            // the pages reach the handler methods above.
            wb1.ObjectForScripting = this;

            wb1.Navigate("file://"+shared.GetSystemHoundWebsiteFolder()+"maintenance.htm?maintenance");
        }
        public void RefreshWebbrowser()
        {
            wb1.Refresh();
        }

        /// <summary>
        /// Copies each of three data files from the matching Templates path only when it is absent,
        /// so existing files are never overwritten. The first copy failure is logged and returns
        /// false at once, which makes the load handler close the console.
        /// </summary>
        private bool CheckSystemhoundFiles()
        {
            string sitefilename;
            string templatefilename;

            sitefilename = shared.GetSystemHoundWebsiteFolder()+"Site\\Hardware\\Blacklist.js";
            templatefilename = shared.GetSystemHoundWebsiteFolder()+"Templates\\Site\\Hardware\\Blacklist.js";
            if (!System.IO.File.Exists(sitefilename))
            {
                try
                {
                    System.IO.File.Copy(templatefilename, sitefilename);
                }
                catch (Exception e)
                {
                    shared.LogError("Failed to copy \""+templatefilename+"\" to \""+sitefilename+"\"", e.Message, "systemhound website setup failure");
                    return false;
                }
            }
            sitefilename = shared.GetSystemHoundWebsiteFolder()+"Site\\Software\\License.js";
            templatefilename = shared.GetSystemHoundWebsiteFolder()+"Templates\\Site\\Software\\License.js";
            if (!System.IO.File.Exists(sitefilename))
            {
                try
                {
                    System.IO.File.Copy(templatefilename, sitefilename);
                }
                catch (Exception e)
                {
                    shared.LogError("Failed to copy \""+templatefilename+"\" to \""+sitefilename+"\"", e.Message, "systemhound website setup failure");
                    return false;
                }
            }
            sitefilename = shared.GetSystemHoundWebsiteFolder()+"Site\\Software\\Groups.js";
            templatefilename = shared.GetSystemHoundWebsiteFolder()+"Templates\\Site\\Software\\Groups.js";
            if (!System.IO.File.Exists(sitefilename))
            {
                try
                {
                    System.IO.File.Copy(templatefilename, sitefilename);
                }
                catch (Exception e)
                {
                    shared.LogError("Failed to copy \""+templatefilename+"\" to \""+sitefilename+"\"", e.Message, "systemhound website setup failure");
                    return false;
                }
            }
            return true;            
        }
        /// <summary>
        /// Pages issue commands by navigating to event:Name, for example event:ViewSoftware; other
        /// URLs proceed normally, and each recognised command cancels its navigation so the browser
        /// does not try to load it.
        /// </summary>
        private void wb1_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            string s;
            s = e.Url.ToString();
            if (s.Substring(0,6)!="event:")
            {
                return;
            }
            s=s.Substring(6);
            if (s=="Quit")
            {
                e.Cancel=true;
                Close();
            }
            else if (s=="ViewHardware")
            {
                e.Cancel=true;
                wb1.Navigate("file://"+shared.GetSystemHoundWebsiteFolder()+"Hardware\\Hardware.htm?maintenance");
            }
            else if (s=="ViewSoftware")
            {
                e.Cancel=true;
                wb1.Navigate("file://"+shared.GetSystemHoundWebsiteFolder()+"Software\\Software.htm?maintenance");
            }
            else if (s=="ViewHome")
            {
                e.Cancel = true;
                wb1.Navigate("file://" + shared.GetSystemHoundWebsiteFolder() + "maintenance.htm?maintenance");
            }

            else if (s.Substring(0,7)=="ViewLog")
            {
                string filename;
                string logname;
                // Skips the seven letters of ViewLog and one more character, so
                // event:ViewLog_sched opens sched.log in the Logs folder.
                logname = s.Substring(8);
                filename = shared.GetSystemHoundFolder()+"\\Logs\\"+logname+".log";
                // Three checks must pass before Notepad opens: the name has no .., the resolved
                // path stays inside Logs, and the file exists; otherwise a message names the path.
                if ((logname.IndexOf("..")==-1)&&IsInsideFolder(shared.GetSystemHoundFolder()+"\\Logs\\", filename)&&(System.IO.File.Exists(filename)))
                {
                    try
                    {
                        System.Diagnostics.Process p = System.Diagnostics.Process.Start("notepad.exe", "\""+filename+"\"");
                        // WaitForExit keeps the UI thread blocked until Notepad closes, so the
                        // console does not respond meanwhile.
                        p.WaitForExit();
                    }
                    catch (Exception eex)
                    {
                        MessageBox.Show("Failed to start \"notepad.exe "+filename+"\" : "+eex.Message);
                    }
                }
                else
                {
                    MessageBox.Show("Unable to open logfile \""+filename+"\"");
                }
                e.Cancel=true;
            }
            else if (s=="ActivateLicense")
            {
                LicenseForm newlicense = new LicenseForm(this);
                newlicense.ShowDialog();
                e.Cancel = true;
            }
            else if (s.Substring(0,8) == "RunTool_")
            {
                string toolname;
                // The rest of the command is a file name under Utils, e.g. event:RunTool_check.exe
                // starts Utils\check.exe; a rejected name is ignored without a message.
                toolname = s.Substring(8);
                string toolfolder = shared.GetSystemHoundFolder()+"\\Utils\\";
                if ((toolname.IndexOf("..") == -1) && IsInsideFolder(toolfolder, toolfolder+toolname))
                {
                    try
                    {
                        System.Diagnostics.Process p = System.Diagnostics.Process.Start(toolfolder+toolname);
                        p.WaitForExit();
                    }
                    catch (Exception eex)
                    {
                        MessageBox.Show("Failed to start \""+toolfolder+toolname+"\" : "+eex.Message);
                    }
                }
                e.Cancel = true;
            }
            else if (s=="UpdateDatabase")
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Resolves both paths with GetFullPath and returns true only when path lies strictly below
        /// folder. The root gets a trailing separator so a sibling such as Logs2 does not match
        /// Logs, and the length test rejects the folder itself; case is ignored. For Logs\..\a.log
        /// the resolved path leaves Logs and fails. Paths that GetFullPath rejects throw and count
        /// as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(folder);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    root += System.IO.Path.DirectorySeparatorChar;
                }
                string full = System.IO.Path.GetFullPath(path);
                return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
