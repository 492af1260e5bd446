using System;

namespace shConsole
{
    /// <summary>
    /// Shared helpers: where the systemhound folder is, script strings, and the console's error log.
    /// </summary>
    public class shLib
    {
        // The systemhound folder, from SYSTEMHOUND_FOLDER (unset: the current directory), with no trailing separator.
        public string GetSystemHoundFolder()
        {
            string folder = Environment.GetEnvironmentVariable("SYSTEMHOUND_FOLDER");
            if (String.IsNullOrEmpty(folder))
            {
                folder = Environment.CurrentDirectory;
            }
            return folder.TrimEnd('\\', '/');
        }

        public string GetSystemHoundWebsiteFolder()
        {
            return GetSystemHoundFolder()+"\\Website\\";
        }

        // The text as the inside of a double-quoted script string: backslashes and quotes escaped.
        public string EscapeScriptString(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        // Appends one dated line to Logs\shConsole.log; never throws.
        public void LogError(string where, string message, string title)
        {
            try
            {
                System.IO.File.AppendAllText(GetSystemHoundFolder()+"\\Logs\\shConsole.log",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+" "+title+": "+where+": "+message+Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
