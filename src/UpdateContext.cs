/*
 * Holds the state of one update run: the command info, the local and remote versions, the
 * temporary folders and the logging setup. Setting CmdInfo reads the local program's file version
 * and sends its log file path through the LogFile setter, which replaces the file trace listener.
 * The URL helpers fill CmdInfo.UrlTemplate with a file name. CreateWebClient gives clients with
 * caching turned off. RunUpdatedApp starts the program when the update is done. CmdInfo must be
 * set first, because the forwarding properties read it directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Cache;
using Updater.Model;
using Updater.Util;
using Updater.Update;

namespace Updater
{
    /// <summary>
    /// 程序自动更新器的上下文
    /// </summary>
    public class UpdateContext
    {
        private CmdInfo cmdInfo;
        private ConsoleTraceListener consoleTraceListener;
        private string logFile;
        private TraceListener logFileTraceListener;

        private string newFilePath;
        private string backupFilePath;

        public CmdInfo CmdInfo
        {
            get => cmdInfo;
            set
            {
                // A null assignment is ignored, so the old CmdInfo and LocalAppVersion stay in
                // place.
                if (value != null)
                {
                    cmdInfo = value;

                    LocalAppVersion = Toolkit.GetFileVersion(cmdInfo.AppFullFileName);
                    // This goes through the LogFile setter, so the log listener switches to the
                    // path given on the command line.
                    LogFile = cmdInfo.LogFile;
                }
            }
        }

        /// <summary>
        /// 本地应用程序的版本
        /// </summary>
        public Version LocalAppVersion { get; private set; }

        public UpdateInfo UpdateInfo { get; internal set; }

        /// <summary>
        /// Like the download and temp-root properties below, this reads CmdInfo directly and throws
        /// NullReferenceException if CmdInfo was never set.
        /// </summary>
        public string ApplicationDirectory => CmdInfo.AppRootPath;

        /// <summary>
        /// 远端服务器上最新版本的版本号
        /// </summary>
        public Version RemoteAppVersion => UpdateInfo != null ? new Version(UpdateInfo.AppVersion) : null;

        /// <summary>
        /// 目标版本的更新信息文本内容
        /// </summary>
        public string UpdateInfoTextContent { get; set; }

        public string LogFile
        {
            get => logFile;
            set
            {
                // Assigning the same value again returns early, so the trace listener is not
                // rebuilt.
                if (LogFile == value)
                    return;

                logFile = value;

                if (logFileTraceListener != null)
                {
                    // The old listener is removed before the empty check, so assigning null or an
                    // empty string turns file logging off.
                    Trace.Listeners.Remove(logFileTraceListener);
                }

                if (string.IsNullOrEmpty(logFile))
                    return;

                if (!Path.IsPathRooted(logFile))
                    logFile = Path.Combine(System.Windows.Forms.Application.StartupPath, logFile);

                var dir = Path.GetDirectoryName(logFile);
                // Creates the log folder so the listener can open the file. It does nothing if the
                // folder already exists.
                Directory.CreateDirectory(dir);

                logFileTraceListener = new LogerTraceListener(logFile);

                Trace.Listeners.Add(logFileTraceListener);
                // With AutoFlush on, each trace write reaches the file at once instead of waiting
                // for a flush.
                Trace.AutoFlush = true;
            }
        }

        public int MultipleDownloadCount => CmdInfo.MultipleDownloadCount;
        public int MaxRetryDownloadCount => CmdInfo.MaxRetryDownloadCount;
        public string UpdateTempRoot => CmdInfo.UpdateTempRoot;

        /// <summary>
        /// 更新的文件要保存到临时目录的路径
        /// </summary>
        public string UpdateNewFilePath => newFilePath ?? (newFilePath = Path.Combine(UpdateTempRoot, "NewVersion_"));
        /// <summary>
        /// 本地文件下载到临时目录的路径
        /// </summary>
        public string UpdateBackupFilePath => backupFilePath ?? (backupFilePath = Path.Combine(UpdateTempRoot, "RawFiles_"));

        /// <summary>
        /// 传入的命令参数是否准备就绪
        /// </summary>
        public bool IsCmdReady()
        {
            return cmdInfo != null && !string.IsNullOrEmpty(cmdInfo.UrlTemplate) && !string.IsNullOrEmpty(cmdInfo.HeadXmlFileName);
        }

        /// <summary>
        /// 返回应用程序的最新版本包文件的下载地址
        /// </summary>
        public string GetRemotePackageUrl(string pkgFileName)
        {
            // UrlTemplate must contain a {0} placeholder. For example, "…/{0}" with "v2.zip" gives
            // "…/v2.zip".
            return string.Format(cmdInfo.UrlTemplate, pkgFileName);
        }

        /// <summary>
        /// 返回版本包头文件的下载地址
        /// </summary>
        public string GetRemoteHeadXmlUrl()
        {
            return string.Format(cmdInfo.UrlTemplate, cmdInfo.HeadXmlFileName);
        }

        /// <summary>
        /// 重置下载文件的请求信息
        /// </summary>
        public virtual void ResetWebClient(WebClient client)
        {
            // Clearing first drops headers left from an earlier request when a client is reused.
            client.Headers.Clear();
            client.Headers.Add(HttpRequestHeader.UserAgent, "WUpdater/" + WUpdater.UpdaterClientVersion);
            client.Headers.Add(HttpRequestHeader.IfNoneMatch, "*");
            client.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            client.Headers.Add(HttpRequestHeader.Pragma, "no-cache");
        }

        /// <summary>
        /// 创建一个网页下载控件
        /// </summary>
        public WWebClient CreateWebClient()
        {
            var client = new WWebClient();
            ResetWebClient(client);

            client.IsFree = true; //注意不要忘了这一句

            return client;
        }

        /// <summary>
        /// 开启或关闭控制台日志
        /// </summary>
        /// <param name="enable"></param>
        public void EnableConsoleLogger(bool enable)
        {
            if (enable)
            {
                // Enabling twice does nothing, so only one console listener is ever added.
                if (consoleTraceListener != null)
                    return;

                // Passing true makes the listener write to standard error instead of standard
                // output.
                consoleTraceListener = new ConsoleTraceListener(true)
                {
                    TraceOutputOptions = System.Diagnostics.TraceOptions.DateTime
                };

                Trace.Listeners.Add(consoleTraceListener);
            }
            else
            {
                if (consoleTraceListener == null)
                    return;

                Trace.Listeners.Remove(consoleTraceListener);
                consoleTraceListener = null;
            }
        }

        /// <summary>
        /// 启动已经更新好的程序 
        /// </summary>
        public void RunUpdatedApp()
        {
            // The program at AppFullFileName is started only when the command asked for it.
            if (CmdInfo.ExecuteAfterUpdated)
            {
                var file = CmdInfo.AppFullFileName;
                Process.Start(file);
            }
        }
    }
}
