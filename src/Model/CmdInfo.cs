/*
 * Holds the settings one update run needs as plain settable properties, and the constructor gives
 * each one a starting value.
 */
namespace Updater.Model
{
    public class CmdInfo
    {
        public string UrlTemplate { get; set; }
        public string HeadXmlFileName { get; set; }
        public string AppFullFileName { get; set; }
        public string AppRootPath { get; set; }
        public string UpdateTempRoot { get; set; }
        public bool ExecuteAfterUpdated { get; set; }
        public string LogFile { get; set; }
        public int MultipleDownloadCount { get; set; }
        public int MaxRetryDownloadCount { get; set; }

        public CmdInfo()
        {
            // Every string starts as empty rather than null, so a caller can read one before
            // anything assigns it.
            UrlTemplate = "";
            HeadXmlFileName = "";
            AppFullFileName = "";
            AppRootPath = "";
            UpdateTempRoot = "";
            ExecuteAfterUpdated = false;
            LogFile = "";
            MultipleDownloadCount = 1;//默认单线程
            // The retry limit starts at 5 unless a caller sets another value.
            MaxRetryDownloadCount = 5;
        }
    }
}
