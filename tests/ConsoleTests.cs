/*
 * Exercises the console and its dialogs against a throwaway copy of the site data, then checks the
 * files they write. The constructor copies the stubs tree into a fresh temp folder and points
 * SYSTEMHOUND_FOLDER at it before building the console. Every path the code resolves therefore
 * lands in that copy, and Dispose removes it. Private handlers are reached by reflection. Expected
 * files are built as template lines plus the lines a call should append.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace shConsole
{
    // Each test works on its own copy of stubs/systemhound, named by SYSTEMHOUND_FOLDER.
    public class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Two machine GUIDs listed in the copied Machines.js; Reception's files sit under
        /// Hardware/01 and Accounts' under Hardware/2B.
        /// </summary>
        private const string Reception = "5D8C2A4E-3B71-4F0A-9C6E-1A2B3C4D5E01";
        private const string Accounts = "9E1F7B3C-62D4-4A8B-B5F0-7C8D9E0F1A2B";
        /// <summary>
        /// A new GUID per test instance keeps folders apart; "N" gives 32 hex digits with no
        /// hyphens.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "shConsoleTest" + Guid.NewGuid().ToString("N"));
        private readonly shConsole console;

        public ConsoleTests()
        {
            // Four levels up from the test binaries' folder; GetFullPath resolves the "..".
            string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/systemhound"));
            // Directories are made first so every file copy has its target; each relative part is
            // the path after the source prefix, appended to the temp folder.
            foreach (string dir in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(folder + dir.Substring(source.Length));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, folder + file.Substring(source.Length));
            // Set before the console is built; shLib reads the variable on every call, so later
            // lookups resolve here too.
            Environment.SetEnvironmentVariable("SYSTEMHOUND_FOLDER", folder);
            console = new shConsole();
        }

        public void Dispose()
        {
            console.Dispose();
            Directory.Delete(folder, true);
        }

        private string Site(string name)
        {
            return Path.Combine(folder, "Website/Site", name);
        }

        private string[] Template(string name, params string[] lines)
        {
            // Expected content: the template's lines followed by the given lines.
            return File.ReadAllLines(Path.Combine(folder, "Website/Templates/Site", name)).Concat(lines).ToArray();
        }

        private void Navigate(string url)
        {
            // The handler is private, so it is invoked with a null sender and args carrying the
            // URL and no target frame.
            typeof(shConsole).GetMethod("wb1_Navigating", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(console, new object[] { null, new WebBrowserNavigatingEventArgs(new Uri(url), null) });
        }

        private static Button Button(Form form, string text)
        {
            // Single throws when no button, or several, carry that text, failing the test.
            return form.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        [Fact]
        public void SiteBuilderLockOwnsTheMutexThatTheRunningSiteBuilderMade()
        {
            // Holds a mutex under the site builder's name; the form should see it as running, and
            // locking then unlocking should both succeed.
            using (Mutex siteBuilder = new Mutex(false, "Global\\site_builder"))
            using (StartupForm startup = new StartupForm())
            {
                Func<string, bool> call = name => (bool)typeof(StartupForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(startup, null);
                Assert.True(call("SiteBuilderRunning"));
                Assert.True(call("LockSiteBuilder"));
                Assert.True(call("UnlockSiteBuilder"));
            }
        }

        [Fact]
        public void LoadCopiesTheMissingSiteFilesFromTheTemplates()
        {
            // Show raises Load, which copies the missing site files from the templates.
            console.Show();
            Assert.True(console.Visible);
            foreach (string name in new[] { "Hardware/Blacklist.js", "Software/License.js", "Software/Groups.js" })
                Assert.Equal(Template(name), File.ReadAllLines(Site(name)));
        }

        [Fact]
        public void LoadWithATemplateMissingLogsTheErrorAndClosesTheConsole()
        {
            // Without this template, Load fails; the console must end hidden and the log must name
            // the file.
            File.Delete(Path.Combine(folder, "Website/Templates/Site/Software/License.js"));
            console.Show();
            Assert.False(console.Visible);
            Assert.Contains("License.js", File.ReadAllText(Path.Combine(folder, "Logs/shConsole.log")));
        }

        [Fact]
        public void RunToolRunsOnlyToolsInUtils()
        {
            string report = Path.Combine(folder, "Logs/sitereport.log");
            // A name climbing out of Utils is refused, so no report appears; the plain name runs
            // the tool, whose report lists site file paths.
            Navigate("event:RunTool_../Utils/sitereport");
            Assert.False(File.Exists(report));
            Navigate("event:RunTool_sitereport");
            Assert.Contains("Website/Site/Hardware/Machines.js", File.ReadAllLines(report));
        }

        [Fact]
        public void IsInsideFolderTakesOnlyPathsBelowTheFolder()
        {
            Func<string, string, bool> inside = (root, path) => (bool)typeof(shConsole)
                .GetMethod("IsInsideFolder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { root, path });
            // The root's trailing separator is optional and case is ignored; the root itself, a
            // sibling sharing its prefix, and a path escaping through ".." are all outside.
            Assert.True(inside(folder + "\\Utils\\", folder + "\\Utils\\sitereport"));
            Assert.True(inside(folder + "\\Utils", folder + "\\UTILS\\sitereport"));
            Assert.False(inside(folder + "\\Utils\\", folder + "\\Utils\\"));
            Assert.False(inside(folder + "\\Utils", folder + "\\UtilsOld\\sitereport"));
            Assert.False(inside(folder + "\\Utils\\", folder + "\\Utils\\..\\Logs\\sitebuilder.log"));
        }

        [Fact]
        public void MachineNotesWrittenWithOkAreReadBackWithTheirLineBreaks()
        {
            NotesForm notes = new NotesForm { GUID = Reception };
            notes.Show();
            // The notes box is the first control in the form's only group box.
            TextBox text = (TextBox)notes.Controls.OfType<GroupBox>().Single().Controls[0];
            Assert.Equal("<type notes here>", text.Text);
            text.Text = "Front desk\r\nAsset \"1001\" \\ A";
            Button(notes, "OK").PerformClick();
            // Traced: CR LF becomes <BR>, each quote becomes \" and the backslash \\, all inside
            // notes="...".
            Assert.Equal("notes=\"Front desk<BR>Asset \\\"1001\\\" \\\\ A\"", File.ReadAllText(Site("Hardware/01/" + Reception + "_notes.js")));

            // A second form reads the file back, turning <BR> into CR LF and undoing the escapes.
            NotesForm again = new NotesForm { GUID = Reception };
            again.Show();
            Assert.Equal("Front desk\r\nAsset \"1001\" \\ A", again.Controls.OfType<GroupBox>().Single().Controls[0].Text);
            again.Close();
        }

        [Fact]
        public void SoftwareGroupsAreListedOnceForAddToGroupFormAndWrittenToGroupsJs()
        {
            console.DoAddSoftwareToGroup("Old Tool", "Gone", false);
            console.DoAddSoftwareToGroup("Text Editor", "Tools", true);
            console.DoAddSoftwareToGroup("Office Suite", "Office", false);
            console.DoAddSoftwareToGroup("Web Browser", "Tools", false);
            console.DoAddSoftwareToGroup("Calculator", "<none>", false);
            Assert.Equal("Tools\nOffice\n", console.AddToFormGroupList);
            Assert.Equal(Template("Software/Groups.js", "  GroupDefinition(\"Text Editor\", \"Tools\");",
                "  GroupDefinition(\"Office Suite\", \"Office\");", "  GroupDefinition(\"Web Browser\", \"Tools\");"),
                File.ReadAllLines(Site("Software/Groups.js")));

            // OK would parse Tag "2"; Cancel is pressed below, so nothing is sent.
            AddToGroupForm form = new AddToGroupForm(console) { ApplicationName = "Web Browser", Tag = "2", StartGroup = "Tools" };
            form.Show();
            ComboBox groups = form.Controls.OfType<ComboBox>().Single();
            Assert.Equal(new[] { "<none>", "Office", "Tools" }, groups.Items.Cast<string>());
            Assert.Equal("Tools", groups.Text);
            Button(form, "Cancel").PerformClick();

            // After this reset, only one line follows the template, with the quotes in both names
            // escaped.
            console.DoAddSoftwareToGroup("Editor \"Pro\"", "Dev \"Kit\"", true);
            Assert.Equal(Template("Software/Groups.js", "  GroupDefinition(\"Editor \\\"Pro\\\"\", \"Dev \\\"Kit\\\"\");"), File.ReadAllLines(Site("Software/Groups.js")));
        }

        [Fact]
        public void GroupFilesAreRebuiltFromGroupsJs()
        {
            console.DoAddSoftwareToGroup("Text Editor", "Tools", true);
            console.DoAddSoftwareToGroup("Office Suite", "Office", false);
            // After the second reset only Tools remains, and the second rebuild also removes the
            // Office.js left by the first.
            console.DoRebuildGroupFiles();
            console.DoAddSoftwareToGroup("Text Editor", "Tools", true);
            console.DoRebuildGroupFiles();
            Assert.Equal(new[] { Site("Software/Groups/Tools.js") }, Directory.GetFiles(Site("Software/Groups")));
            Assert.Equal(new[] { "GroupDefinition(\"Text Editor\", \"Tools\");" }, File.ReadAllLines(Site("Software/Groups/Tools.js")));
        }

        [Fact]
        public void BlacklistRestartsFromTheTemplateOnResetFileAndAppendsOtherwise()
        {
            // Reset starts from the template, while false appends; each GUID is written inside
            // braces.
            console.DoBlacklistMachine(Reception, "RECEPTION-PC", true);
            console.DoBlacklistMachine(Accounts, "ACCOUNTS-PC", false);
            Assert.Equal(Template("Hardware/Blacklist.js", "    BlackList(\"{" + Reception + "}\");", "    BlackList(\"{" + Accounts + "}\");"),
                File.ReadAllLines(Site("Hardware/Blacklist.js")));
            console.DoBlacklistMachine(Accounts, "ACCOUNTS-PC", true);
            Assert.Equal(Template("Hardware/Blacklist.js", "    BlackList(\"{" + Accounts + "}\");"), File.ReadAllLines(Site("Hardware/Blacklist.js")));
        }

        [Fact]
        public void LicenceCountsRestartFromTheTemplateOnResetFile()
        {
            // The reset on the next call discards this count; counts are written as quoted
            // strings.
            console.DoLicenseApplication("A1B2C3D4-0000-4000-8000-000000000002", "Office Suite", 5, false);
            console.DoLicenseApplication("A1B2C3D4-0000-4000-8000-000000000001", "Text Editor", 12, true);
            Assert.Equal(Template("Software/License.js", "    License(\"A1B2C3D4-0000-4000-8000-000000000001\", \"Text Editor\", \"12\");"),
                File.ReadAllLines(Site("Software/License.js")));
            console.DoLicenseApplication("A1B2C3D4-0000-4000-8000-000000000001", "Editor \"Pro\"", 1, true);
            Assert.Equal("    License(\"A1B2C3D4-0000-4000-8000-000000000001\", \"Editor \\\"Pro\\\"\", \"1\");", File.ReadAllLines(Site("Software/License.js")).Last());
        }

        [Fact]
        public void HideThenUnhideSetsTheApplicationsLastArgument()
        {
            string[] before = File.ReadAllLines(Site("Software/MasterSoftware.js"));
            // Index 2 is the file's third line; hiding sets its last argument to 1, and unhiding
            // restores the file line for line.
            console.DoHideApplication("A1B2C3D4-0000-4000-8000-000000000002", "Office Suite");
            Assert.Equal("Software(\"A1B2C3D4-0000-4000-8000-000000000002\", \"Office Suite\", \"Office\", 1);",
                File.ReadAllLines(Site("Software/MasterSoftware.js"))[2]);
            console.DoUnhideApplication("A1B2C3D4-0000-4000-8000-000000000002", "Office Suite");
            Assert.Equal(before, File.ReadAllLines(Site("Software/MasterSoftware.js")));
        }

        [Fact]
        public void DeleteMachineDropsItsLineAndFilesOnly()
        {
            // Only the Accounts line leaves Machines.js and its folder is emptied, while
            // Reception's file stays.
            console.DoDeleteMachine(Accounts, "ACCOUNTS-PC");
            Assert.Equal(new[] { "// Stand-in site data: the machines the site builder found.", "Machine(\"" + Reception + "\", \"RECEPTION-PC\");" },
                File.ReadAllLines(Site("Hardware/Machines.js")));
            Assert.Empty(Directory.GetFiles(Site("Hardware/2B")));
            Assert.True(File.Exists(Site("Hardware/01/" + Reception + ".js")));
        }

        [Fact]
        public void LicenceKeyIsStoredAsTyped()
        {
            LicenseForm form = new LicenseForm(console);
            form.Show();
            // The surrounding spaces show that the key is stored untrimmed.
            form.Controls.OfType<GroupBox>().Single().Controls[0].Text = " AB12-CD34 ";
            Button(form, "OK").PerformClick();
            Assert.Equal(" AB12-CD34 ", File.ReadAllText(Path.Combine(folder, "License.key")));
        }
    }
}
