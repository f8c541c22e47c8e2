using System;
using System.IO;
using System.Resources;

namespace OSGeo.Map.BulkCopyManager.Component
{
    /// <summary>
    /// The log file of the latest copy, in the temp folder.
    /// </summary>
    public class LogFileHelper
    {
        private static readonly LogFileHelper instance = new LogFileHelper();
        private string logFilename = "";

        public static LogFileHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A new, not yet existing log file name, which becomes LogFilename.
        /// </summary>
        public string NewLogFileName
        {
            get
            {
                logFilename = Path.Combine(Path.GetTempPath(), "BulkCopy-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".log");
                return logFilename;
            }
        }

        public string LogFilename
        {
            get { return logFilename; }
        }

        public bool IsEmpty
        {
            get { return !File.Exists(logFilename) || new FileInfo(logFilename).Length == 0; }
        }

        public string Content
        {
            get { return File.Exists(logFilename) ? File.ReadAllText(logFilename) : ""; }
        }
    }
}

namespace OSGeo.Map.BulkCopyManager
{
    /// <summary>
    /// The dialog's texts, from the Strings resources; a missing key gives the key itself.
    /// </summary>
    public static class LocalizedStrings
    {
        private static readonly ResourceManager resources = new ResourceManager("OSGeo.Map.BulkCopyManager.Strings", typeof(LocalizedStrings).Assembly);

        public static string GetString(string key)
        {
            try
            {
                return resources.GetString(key) ?? key;
            }
            catch (Exception)
            {
                return key;
            }
        }
    }
}
