/*
 * Runs a whole self-update on one background thread. It downloads a remote description document,
 * decides which listed packages the local install needs, and downloads them with a small pool of
 * web clients. It then unpacks them into a staging directory, swaps them over the application
 * files while keeping backups, and deletes the temporary files. Every step works on one shared
 * instance: its Context holds paths, versions and the parsed description, and its three package
 * lists carry state from one step to the next, so the steps must run in the order ThreadExec calls
 * them. Callers either ask CheckUpdateSync for a yes/no answer, or subscribe to the Report,
 * Complete, Error and UpdateFound events and call Start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Updater.Model;
using Updater.Model.Events;
using Updater.Util;
using ErrorEventArgs = Updater.Model.Events.ErrorEventArgs;

namespace Updater.Update
{
    /// <summary>
    /// Updater核心包实现。
    /// 不依赖任何窗体界面，抽离为核心实现。
    /// </summary>
    public class WUpdater
    {
        #region 单例

        /// <summary>
        /// WUpdater的单例。
        /// </summary>
        private static readonly WUpdater instance = new WUpdater();
        /// <summary>
        /// WUpdater的单例访问器。
        /// </summary>
        public static WUpdater Instance
        {
            get
            {
                // The static readonly field is built once by the type initializer, so every caller
                // shares the same Context and package lists.
                return instance;
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// 当前附带的Updater版本缓存
        /// </summary>
        private static string updaterClientVersion;

        /// <summary>
        /// 当前附带的Updater版本
        /// </summary>
        public static string UpdaterClientVersion
        {
            get
            {
                // The value is cached on first read, but an empty result counts as not cached, so
                // in that case the file version lookup runs again on every read.
                if (string.IsNullOrEmpty(updaterClientVersion))
                    updaterClientVersion = Util.Toolkit.GetFileVersion(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString();
                return updaterClientVersion;
            }
        }

        /// <summary>
        /// 处理线程
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Updater的进度报告的事件。
        /// </summary>
        private EventHandler<ReportEventArgs> reportHandle;
        /// <summary>
        /// Updater的更新结束的事件。
        /// </summary>
        private EventHandler<CompleteEventArgs> completeHandle;
        /// <summary>
        /// Updater的错误的事件。
        /// </summary>
        private EventHandler<ErrorEventArgs> errorHandle;
        /// <summary>
        /// Updater的更新发现的事件。
        /// </summary>
        private EventHandler<UpdateFoundEventArgs> updateFoundHandle;

        /// <summary>
        /// 当前运行的上下文。
        /// </summary>
        public UpdateContext Context { get; private set; }

        #region packages

        /// <summary>
        /// 本次需要更新的文件信息列表。
        /// </summary>
        public List<PackageInfo> PackagesToUpdate { get; private set; }

        /// <summary>
        /// 本次需要备份的文件信息列表。
        /// </summary>
        public List<PackageInfo> PackageToBackup { get; private set; }

        /// <summary>
        /// 本次已经更新了的文件信息列表。
        /// </summary>
        public List<PackageInfo> InstalledPackages { get; private set; }

        #endregion
        
        /// <summary>
        /// 单例构造。
        /// </summary>
        WUpdater()
        {
            //设置更新包环境
            this.Context = new UpdateContext();
            //初始化附加数据包
            this.PackagesToUpdate = new List<PackageInfo>();
            // FilesReplace rebuilds the backup and installed lists on each run; they are created
            // here only so they are never null.
            this.PackageToBackup = new List<PackageInfo>();
            this.InstalledPackages = new List<PackageInfo>();
        }

        #endregion

        #region 字符串资源

        /// <summary>
        /// 读取字符串资源。
        /// </summary>
        /// <param name="id">资源编号。</param>
        private static string GetString2(int id)
        {
            // Log and report texts come from the string table by number. CheckUpdateSync depends
            // on text 11920 reading the same on every call, because it matches an exception
            // message against it.
            return StringResources.StringResources.GetString(id);
        }

        #endregion

        #region 下载及解压相关

        /// <summary>
        /// 同步检查是否存在更新。
        /// </summary>
        /// <param name="cmdInfo">启动参数。</param>
        public static bool CheckUpdateSync(CmdInfo cmdInfo)
        {
            // The start arguments go into the shared Context before GetUpdateInfo runs, and they
            // replace any arguments stored earlier on the singleton.
            Instance.Context.CmdInfo = cmdInfo;
            try
            {
                // GetUpdateInfo throws when the remote version is not newer. That case is told
                // apart from network or parsing failures only by comparing the message with string
                // 11920; every other exception reaches the caller. When it returns normally it has
                // already raised UpdateFound.
                Instance.GetUpdateInfo();
            }
            catch (Exception ex) when (ex.Message == GetString2(11920))
            {
                //已是最新版本
                return false;
            }
            // This point is reached only when GetUpdateInfo did not throw, and this line repeats
            // the version comparison that GetUpdateInfo already made.
            return Instance.Context.RemoteAppVersion > Instance.Context.LocalAppVersion;
        }

        /// <summary>
        /// 下载远程更新信息，解析后判断是否有新版本。
        /// </summary>
        private void GetUpdateInfo()
        {
            // A new client from the context is used for the description file, apart from the
            // clients that FilesDownload creates for the packages.
            WWebClient webClient = Context.CreateWebClient();

            string xmlUrl = Context.GetRemoteHeadXmlUrl();
            DownloadDataCompletedEventHandler completeHandle = null;
            byte[] xmlData = null;
            System.Threading.AutoResetEvent completedEvent = null;
            Exception exception = null;
            Trace.WriteLine("请求远程确认文件:" + xmlUrl);
            OnReport(GetString2(11776), 0, 0);
            // The AutoResetEvent turns the asynchronous download into a blocking call on the
            // current thread.
            completedEvent = new System.Threading.AutoResetEvent(false);
            // The callback runs on another thread. It records either the error or the result
            // bytes, then signals, so after the wait exactly one of the two captured values
            // describes the outcome.
            completeHandle = (object s, DownloadDataCompletedEventArgs e) =>
            {
                exception = e.Error;

                if (exception == null)
                    xmlData = e.Result;
                
                completedEvent.Set();
            };
            webClient.DownloadDataCompleted += completeHandle;
            webClient.DownloadDataAsync(new Uri(xmlUrl));
            // There is no timeout, so the calling thread waits until the client reports completion
            // in some form.
            completedEvent.WaitOne();
            // The captured exception is rethrown on the waiting thread, so network errors travel
            // the same path as parsing and version failures.
            if (exception != null) throw exception;
            Trace.WriteLine("返回数据大小:" + (xmlData == null ? "NULL" : xmlData.Length + GetString2(11814)));
            // Payloads shorter than 16 bytes are rejected first. This also guarantees that the
            // four bytes BitConverter reads at offset 0 exist. Those bytes are read in the
            // machine's byte order and compared with the two signatures.
            if (xmlData == null || xmlData.Length < 16) throw new Exception("NET_CONFIG_ERROR");
            //检测头部信息，"<?xm"或带BOM的"<"为明文
            bool isXml = BitConverter.ToInt32(xmlData, 0) == 0x6D783F3C || BitConverter.ToInt32(xmlData, 0) == 0x3CBFBBEF;
            // Any payload that starts with neither plain-text signature is treated as GZip data
            // and inflated before it is decoded as UTF-8.
            if (!isXml)
            {
                Trace.WriteLine(GetString2(11864));
                //解压压缩到标准格式
                xmlData = Updater.Util.Toolkit.DecompressGZip(xmlData);
            }
            //转换到文本格式
            Context.UpdateInfoTextContent = Encoding.UTF8.GetString(xmlData);
            //存储升级模型
            Context.UpdateInfo = XMLSerializeHelper.XmlDeserializeFromString<UpdateInfo>(Context.UpdateInfoTextContent);
            // Description must be present in the parsed document. Its placeholder token is
            // replaced with string 11736 before UpdateFound hands the text to listeners.
            Context.UpdateInfo.Description = Context.UpdateInfo.Description.Replace("#<<BASE>>$", GetString2(11736));
            Trace.WriteLine(GetString2(11890) + Context.UpdateInfo.AppVersion);
            Trace.WriteLine(GetString2(11906) + Context.LocalAppVersion);
            // Equal versions count as no update. In ThreadExec this exception ends the run through
            // the Error event and a failed Complete event.
            if (Context.RemoteAppVersion <= Context.LocalAppVersion) throw new Exception(GetString2(11920));
            // UpdateFound is raised only after the version check passes, so listeners never see it
            // for a same or older remote version.
            OnUpdateFound();
        }

        /// <summary>
        /// 启动模块。
        /// </summary>
        /// <exception cref="ArgumentException">无法找到启动所必须的参数。</exception>
        /// <exception cref="ApplicationException">线程已经启动。</exception>
        public void Start()
        {
            // The arguments are checked before the thread starts, so missing arguments fail on the
            // caller's thread and not inside ThreadExec.
            if (!Context.IsCmdReady())
                throw new ArgumentException("Can not find any cmd info.");
            // A new run starts only when no earlier worker is still alive. Context and the package
            // lists are shared, so at most one run uses them at a time.
            if (this.thread == null || !this.thread.IsAlive)
            {
                this.thread = new Thread(new ThreadStart(this.ThreadExec));
                // A background thread does not keep the process alive, so closing the host stops
                // an update wherever it is, even between the replace and cleanup steps.
                this.thread.IsBackground = true;
                this.thread.Start();
            }
            else
                throw new ApplicationException("Thread has been launched.");

        }

        /// <summary>
        /// 线程处理下载、升级的任务。
        /// </summary>
        private void ThreadExec()
        {
            // status is cleared only by the catch, so Complete reports success only when every
            // step finished without throwing.
            bool status = true;
            try
            {
                //请求下载更新信息
                GetUpdateInfo();
                //统计所需下载的文件列表
                FilterUpdateFileList();
                //判断文件系统
                VerifyPaths();
                //下载文件
                if (!FilesDownload())
                {
                    // FilesDownload returns false both when a package gave up and when the
                    // filtered list is empty. A run that finds nothing to update therefore also
                    // ends here on the error path.
                    throw new Exception("有文件下载失败");
                }
                //解压文件
                FilesUpdate();
                //替换文件
                if (!FilesReplace())
                {
                    // FilesReplace has already tried to restore the original files before it
                    // returns false; this line only feeds the result into the common error path.
                    throw new Exception(GetString2(12004));
                }
                //清理临时文件
                FilesCleanup();
            }
            catch (Exception ex)
            {
                status = false;
                Trace.WriteLine("更新发布出错:" + ex.Message);
                // The message joins string 12038 with a path built from Context.LogFile and a
                // fixed file name; the exception itself goes to listeners unchanged.
                OnError(GetString2(12038) + Context.LogFile + "/update_error.txt", ex);
            }
            // Complete is raised on every run, after Error when the run failed, so listeners can
            // treat it as the single end signal.
            OnComplete(status);
        }
        #endregion

        #region FilesCleanup
        /// <summary>
        /// 清理临时目录、备份目录及下载的文件。
        /// </summary>
        private void FilesCleanup()
        {
            DirectoryInfo directoryInfo;
            try
            {
                // Each deletion has its own try block, so a missing or locked directory does not
                // stop the others. Failures are only traced and never fail the run.
                directoryInfo = new DirectoryInfo(Context.UpdateNewFilePath);
                directoryInfo.Delete(true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("can not found backup file " + Context.UpdateNewFilePath + GetString2(12164) + ex.Message);
            }
            try
            {
                directoryInfo = new DirectoryInfo(Context.UpdateBackupFilePath);
                directoryInfo.Delete(true);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("can not found backup file " + Context.UpdateBackupFilePath + GetString2(12164) + ex.Message);
            }
            // The downloaded archives are deleted by their LocalSavePath. This runs after
            // FilesReplace, when the staged copies are no longer needed.
            foreach (PackageInfo p in PackagesToUpdate)
            {
                try
                {
                    File.Delete(p.LocalSavePath);
                }
                catch(Exception ex)
                {
                    Trace.WriteLine("can not found backup file " + p.LocalSavePath + GetString2(12164) + ex.Message);
                }
            }
        }

        #endregion

        #region 校验文件相关
        /// <summary>
        /// 统计所有更新的有效数据。
        /// </summary>
        private void FilterUpdateFileList()
        {
            OnReport(GetString2(12170), 0, 0);
            //清空
            PackagesToUpdate.Clear();
            // A missing or empty package list leaves PackagesToUpdate empty, which later makes
            // FilesDownload return false and the run fail.
            if (Context.UpdateInfo.Packages == null || Context.UpdateInfo.Packages.Count == 0)
            {
                Trace.WriteLine("未读取到进行更新包");
                return;
            }

            // id numbers only the selected packages, starting from 1, while index counts every
            // listed package for progress. For example, with five packages where only the 2nd and
            // 4th are selected, the selected ones get ids 1 and 2 while index runs from 1 to 5.
            int id = 1;
            int all = Context.UpdateInfo.Packages.Count;
            int index = 1;

            foreach (PackageInfo packageInfo in Context.UpdateInfo.Packages)
            {
                OnReport(string.Format(GetString2(12226), index, all, packageInfo.FilePath), all, index);
                index++;
                Trace.WriteLine(string.Format(GetString2(12264), packageInfo.FilePath, packageInfo.PackageName, packageInfo.Method, packageInfo.VerificationLevel));
                // The shared context is attached to each package before any later step reads the
                // package.
                packageInfo.Context = Context;

                // Always takes priority over every other rule: the package is selected without
                // looking at the local file.
                if (Toolkit.HasMethod(packageInfo.Method, UpdateMethod.Always))
                {
                    Trace.WriteLine(GetString2(12316));
                    packageInfo.Id = id++;
                    PackagesToUpdate.Add(packageInfo);
                    continue;
                }

                // FilePath is relative to the application directory; FilesReplace combines the
                // same two parts when it writes the file.
                var originFilePath = Path.Combine(Context.ApplicationDirectory, packageInfo.FilePath);
                bool isFileExists = File.Exists(originFilePath);
                // The two skip rules are tested before the missing-file rule, so a missing file
                // flagged SkipIfNotExist is never installed.
                if (isFileExists && Toolkit.HasMethod(packageInfo.Method, UpdateMethod.SkipIfExists))
                {
                    Trace.WriteLine(GetString2(12324));
                    continue;
                }
                if (!isFileExists && Toolkit.HasMethod(packageInfo.Method, UpdateMethod.SkipIfNotExist))
                {
                    Trace.WriteLine(GetString2(12346));
                    continue;
                }
                // Any other missing file is selected whatever its verification level, because
                // there is nothing to compare it with.
                if (!isFileExists)
                {
                    Trace.WriteLine(GetString2(12370));
                    packageInfo.Id = id++;
                    PackagesToUpdate.Add(packageInfo);
                    continue;
                }

                // Hash, version and size are all read from the existing file for the trace below,
                // even when the verification level uses only one of them.
                var hash = Updater.Util.Toolkit.GetFileHash(originFilePath);
                var fileVersion = Updater.Util.Toolkit.GetFileVersion(originFilePath);
                var size = new FileInfo(originFilePath).Length;
                // The checks run in the order hash, version, size, and the first enabled check
                // that finds a difference selects the package. For example, with Hash and Size
                // enabled, equal hashes and a 10-byte size difference, the hash test is false and
                // the size test selects the package.
                if (Toolkit.HasMethod(packageInfo.VerificationLevel, FileVerificationLevel.Hash) && hash != packageInfo.FileHash)
                {
                    Trace.WriteLine(string.Format(GetString2(12394), hash, packageInfo.FileHash));
                    packageInfo.Id = id++;
                    PackagesToUpdate.Add(packageInfo);
                }
                else if (Toolkit.HasMethod(packageInfo.VerificationLevel, FileVerificationLevel.Version) && fileVersion < new Version(packageInfo.Version))
                {
                    // Only a strictly older local version counts here; an equal or newer local
                    // file is not selected by the version rule.
                    Trace.WriteLine(string.Format(GetString2(12458), fileVersion, packageInfo.Version));
                    packageInfo.Id = id++;
                    PackagesToUpdate.Add(packageInfo);
                }
                else if (Toolkit.HasMethod(packageInfo.VerificationLevel, FileVerificationLevel.Size) && size != packageInfo.FileSize)
                {
                    Trace.WriteLine(string.Format(GetString2(12528), size, packageInfo.FileSize));
                    packageInfo.Id = id++;
                    PackagesToUpdate.Add(packageInfo);
                }
                else
                {
                    // No enabled check found a difference, so the file is kept. With no
                    // verification flags at all, an existing file always ends up here.
                    Trace.WriteLine(string.Format(GetString2(12594), size, fileVersion, hash, packageInfo.FileSize, packageInfo.Version, packageInfo.FileHash));
                }
            }
        }
        #endregion

        #region FilesDownload
        /// <summary>
        /// 多线程下载更新列表。
        /// </summary>
        private bool FilesDownload()
        {
            // An empty list is reported as failure, and ThreadExec turns it into an error.
            if (PackagesToUpdate.Count == 0)
            {
                Trace.WriteLine(GetString2(12676));
                return false;
            }

            OnReport(GetString2(12696), 0, 0);
            Trace.WriteLine(GetString2(12722));

            // At least one client is used even when MultipleDownloadCount is zero or negative. For
            // example, 0 gives one client and 3 gives three.
            int clientCount = Math.Max(1, Context.MultipleDownloadCount);
            List<WWebClient> clients = new List<WWebClient>(clientCount);
            // The single event is signalled each time a client is freed. It wakes either the
            // scheduling loop or the final wait loop below.
            AutoResetEvent completedEvent = new AutoResetEvent(false);
            int total = PackagesToUpdate.Count;
            // Completion callbacks on other threads write hasError, and the two loops below read
            // it.
            bool hasError = false;

            // This runs when a client finishes one attempt. A transport error and a downloaded
            // file that fails IsLocalFileValid both count as a failed attempt.
            AsyncCompletedEventHandler completeHandle = (object s, AsyncCompletedEventArgs e) =>
            {
                // UserState is the package that was passed to DownloadFileAsync, which is how the
                // callback knows which package finished.
                PackageInfo package = e.UserState as PackageInfo;
                WWebClient client = s as WWebClient;
                package.LastError = e.Error;
                if (e.Error != null)
                {
                    Trace.WriteLine(string.Format(GetString2(14358), package.FilePath, package.PackageName, e.Error.Message));
                }
                else if (package.IsLocalFileValid != true)
                {
                    Trace.WriteLine(string.Format(GetString2(14398), package.FilePath, package.PackageName));
                    package.LastError = new Exception(GetString2(14436));
                }

                if (package.LastError != null)
                {
                    package.IncreaseFailureCounter();
                    // A package gives up once RetryCount exceeds MaxRetryDownloadCount. For
                    // example, with a maximum of 3, RetryCount must reach 4 before hasError is
                    // set.
                    if (package.RetryCount > Context.MaxRetryDownloadCount)
                    {
                        hasError = true;
                    }
                    else
                    {
                        //重试下载
                        Trace.WriteLine(string.Format(GetString2(14470), package.FilePath, package.PackageName, package.RetryCount, Context.MaxRetryDownloadCount));
                        // A retry reuses the same client and leaves it marked busy. No signal is
                        // sent, so the scheduler never gives that client another package in the
                        // meantime. The half-second pause blocks the callback thread.
                        Thread.Sleep(500);
                        client.DownloadFileAsync(new Uri(package.SourceUri), package.LocalSavePath, package);
                        return;
                    }
                }

                package.IsDownloading = false;
                package.IsDownloaded = package.LastError == null;
                // The client is marked free under the same lock the scheduler holds while it picks
                // clients. When the scheduler sees the client free, the package's download flags
                // have already been set.
                lock (PackagesToUpdate)
                {
                    Trace.WriteLine(string.Format(GetString2(14538), package.FilePath, package.PackageName, package.IsDownloaded ? GetString2(14582) : GetString2(14570)));
                    client.IsFree = true;
                    completedEvent.Set();
                }
            };

            // The package's byte counts update on every event, but each client reports progress at
            // most once per second.
            DownloadProgressChangedEventHandler progressHandle = (object s, DownloadProgressChangedEventArgs e) =>
            {
                WWebClient client = s as WWebClient;
                PackageInfo package = e.UserState as PackageInfo;
                package.DownloadedSize = e.BytesReceived;
                package.PackageSize = e.TotalBytesToReceive > 0L ? e.TotalBytesToReceive : package.PackageSize;
                // The total comes from the server when it sends one, otherwise from the stored
                // size. For example, 512000 of 2048000 bytes gives 25.
                float percent = package.DownloadedSize * 1f / package.PackageSize * 100f;
                int tick = Environment.TickCount;
                // Each client stores the tick of its last report; progress events less than 1000
                // ms after that report are dropped.
                if (tick - client.Tick < 1000) return;
                client.Tick = tick;
                OnReport(string.Format(GetString2(14594), package.Id, total, package.FilePath, percent), 0, 0);
            };

            Trace.WriteLine(GetString2(12768) + clientCount + GetString2(12780));
            // Every client shares the same two handlers, so the handlers tell clients and packages
            // apart only through the sender and UserState.
            for (int i = 0; i < clientCount; i++)
            {
                WWebClient webClient = Context.CreateWebClient();
                webClient.DownloadFileCompleted += completeHandle;
                webClient.DownloadProgressChanged += progressHandle;
                clients.Add(webClient);
            }

            // Each pass gives every free client a package that is neither downloading nor
            // downloaded, then waits for a client to be freed. The loop ends once nothing is left
            // to start or a package has given up.
            while (!hasError)
            {
                bool allStarted = false;
                lock (PackagesToUpdate)
                {
                    WWebClient webClient;
                    while ((webClient = clients.Find(c => c.IsFree)) != null)
                    {
                        // A package that gave up is neither downloading nor downloaded, so it
                        // could be picked again. The outer loop checks hasError after each wake-up
                        // before it schedules anything.
                        PackageInfo packageInfo = PackagesToUpdate.Find(p => !p.IsDownloading && !p.IsDownloaded);
                        if (packageInfo == null)
                        {
                            allStarted = true;
                            break;
                        }
                        packageInfo.IsDownloading = true;
                        Trace.WriteLine(string.Format(GetString2(12806), packageInfo.Id, total, packageInfo.FilePath, packageInfo.PackageName));
                        OnReport(string.Format(GetString2(12852), packageInfo.Id, total, packageInfo.FilePath), total, packageInfo.Id);
                        // The context resets each client before a new package starts on it.
                        Context.ResetWebClient(webClient);
                        // The client is marked busy before the asynchronous call starts; the
                        // callback can free it only under this lock, which the scheduler still
                        // holds.
                        webClient.IsFree = false;
                        webClient.DownloadFileAsync(new Uri(packageInfo.SourceUri), packageInfo.LocalSavePath, packageInfo);
                    }
                }
                // allStarted means only that nothing is left to start; packages may still be
                // downloading, and the next loop waits for them.
                if (allStarted) break;
                // The AutoResetEvent holds a signal that arrives before the wait. Several
                // completions may merge into one wake-up, which is enough because each pass
                // rescans all free clients.
                completedEvent.WaitOne();
                Trace.WriteLine(GetString2(12896));
            }

            //等待所有下载结束
            while (true)
            {
                // Once a package has given up, each pass asks every client to cancel. The loop
                // ends only when no client is marked busy.
                if (hasError)
                {
                    Trace.WriteLine(GetString2(12918));
                    clients.ForEach(c => c.CancelAsync());
                }
                bool busy;
                lock (PackagesToUpdate)
                {
                    Trace.WriteLine(GetString2(12956));
                    busy = clients.FindIndex(c => !c.IsFree) != -1;
                }
                if (!busy) break;
                completedEvent.WaitOne();
            }
            Trace.WriteLine(GetString2(12980));
            // true only when every package downloaded and passed validation within its retry
            // limit.
            return !hasError;
        }
        #endregion

        #region  FilesUpdate
        /// <summary>
        /// 解包更新列表。
        /// </summary>
        private void FilesUpdate()
        {
            Trace.WriteLine(GetString2(13026));

            Int32 total = PackagesToUpdate.Count;
            Int32 index = 0;

            OnReport(GetString2(13070), 0, 0);

            FastZipEvents events = new FastZipEvents();
            // One FastZip instance serves every archive, using the package password when the
            // description supplies one.
            FastZip fzip = new FastZip(events);
            if (!string.IsNullOrEmpty(Context.UpdateInfo.PackagePassword))
                fzip.Password = Context.UpdateInfo.PackagePassword;

            foreach (PackageInfo packageInfo in PackagesToUpdate)
            {
                index++;
                Trace.WriteLine(String.Format("解压文件({0}/{1}) {2} {3}", index, total, packageInfo.FilePath, packageInfo.PackageName));
                OnReport(String.Format(GetString2(13140), index, total, packageInfo.FilePath), total, index);
                // Every archive unpacks into the same staging directory with no file filter. An
                // extraction failure is not caught here, so it ends the run through ThreadExec's
                // catch.
                fzip.ExtractZip(packageInfo.LocalSavePath, Context.UpdateNewFilePath, null);
                Trace.WriteLine(GetString2(13178));
            }
            Trace.WriteLine("解压完毕");
        }
        #endregion

        #region VerifyPaths
        /// <summary>
        /// Creates the temporary root, the staging directory and the backup directory when they are
        /// absent; FilesUpdate, FilesReplace and FilesCleanup work inside them.
        /// </summary>
        private void VerifyPaths()
        {
            //建立文件备份池目录
            if (!Directory.Exists(Context.UpdateTempRoot)) Directory.CreateDirectory(Context.UpdateTempRoot);
            if (!Directory.Exists(Context.UpdateNewFilePath)) Directory.CreateDirectory(Context.UpdateNewFilePath);
            if (!Directory.Exists(Context.UpdateBackupFilePath)) Directory.CreateDirectory(Context.UpdateBackupFilePath);
        }

        #endregion
        #region FilesReplace
        /// <summary>
        /// 备份原文件并替换为新文件，失败时回退。
        /// </summary>
        private bool FilesReplace()
        {
            Trace.WriteLine(GetString2(13236));
            // Both lists describe only the current run and drive the rollback below, so they are
            // emptied first.
            PackageToBackup.Clear();
            InstalledPackages.Clear();
            if (PackagesToUpdate == null || PackagesToUpdate.Count == 0)
            {
                Trace.WriteLine(GetString2(13276));
                return false;
            }

            bool error = false;
            Int32 fileCount = PackagesToUpdate.Count;
            Int32 index = 1;
            foreach (PackageInfo packageInfo in PackagesToUpdate)
            {
                try
                {
                    // One FilePath names both the target under the application directory and the
                    // unpacked file in the staging directory, so each archive must hold its file
                    // at that same relative path.
                    String originFilePath = Path.Combine(Context.ApplicationDirectory, packageInfo.FilePath);
                    String newFilePath = Path.Combine(Context.UpdateNewFilePath, packageInfo.FilePath);
                    Trace.WriteLine(String.Format(GetString2(13302), index, fileCount, originFilePath));
                    OnReport(String.Format(GetString2(13342), index, fileCount, packageInfo.FilePath), fileCount, index);
                    index++;
                    // A file that does not exist yet needs no backup. It goes into
                    // InstalledPackages only, so a rollback simply deletes it.
                    if (!File.Exists(originFilePath))
                    {
                        EnsureDirectory(originFilePath);
                        File.Copy(newFilePath, originFilePath, true);
                        Trace.WriteLine(GetString2(13380));
                        InstalledPackages.Add(packageInfo);
                        continue;
                    }

                    // The sequence copy to backup, delete original, copy new file in gets up to
                    // five attempts, one second apart; a failure on the fifth attempt is rethrown
                    // to the outer catch.
                    int retry = 0;
                    packageInfo.BackupFileName = Path.Combine(Context.UpdateBackupFilePath, packageInfo.FilePath);
                    EnsureDirectory(packageInfo.BackupFileName);
                    while (true)
                    {
                        retry++;
                        try
                        {
                            Trace.WriteLine(String.Format(GetString2(13408), retry));
                            File.Copy(originFilePath, packageInfo.BackupFileName, true);
                            Trace.WriteLine(String.Format(GetString2(13434), retry));
                            File.Delete(originFilePath);
                            // If an attempt fails after the delete and a later attempt repeats the
                            // sequence, the Contains check keeps the package from being listed
                            // twice for restore.
                            if (!PackageToBackup.Contains(packageInfo))
                            {
                                PackageToBackup.Add(packageInfo);
                            }
                            Trace.WriteLine(String.Format(GetString2(13460), retry));
                            // If this copy fails, the original is already deleted but backed up
                            // and listed, so the rollback can restore it.
                            File.Copy(newFilePath, originFilePath, true);
                            InstalledPackages.Add(packageInfo);
                            Trace.WriteLine(GetString2(13486));
                            break;
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(String.Format(GetString2(13498), retry, ex.Message));
                            if (retry >= 5) throw ex;
                            Thread.Sleep(1000);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(GetString2(13528), ex.Message);
                    error = true;
                    // The first package that cannot be replaced stops the loop; the remaining
                    // packages are left untouched.
                    break;
                }
            }

            // Rollback first deletes every file this run installed, then copies every backup back.
            // For example, say A was new, B was replaced, and C failed after its original was
            // deleted. The rollback deletes A and B, then restores B and C from backup.
            if (error)
            {
                Trace.WriteLine(GetString2(13548));
                Int32 rollbackCount = InstalledPackages.Count;
                Int32 rollbackIndex = 1;
                foreach (PackageInfo packageInfo in InstalledPackages)
                {
                    String originFilePath = Path.Combine(Context.ApplicationDirectory, packageInfo.FilePath);
                    Trace.WriteLine(String.Format(GetString2(13576), rollbackIndex, rollbackCount, originFilePath));
                    OnReport(String.Format(GetString2(13614), rollbackIndex, rollbackCount, packageInfo.FilePath), 0, 0);
                    rollbackIndex++;
                    try
                    {
                        // Deleting an installed file that also has a backup is harmless, because
                        // the restore pass below copies the old version back.
                        File.Delete(originFilePath);
                        Trace.WriteLine(GetString2(13658));
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(GetString2(13670) + ex.Message);
                    }
                }

                rollbackCount = PackageToBackup.Count;
                rollbackIndex = 1;
                foreach (PackageInfo packageInfo in PackageToBackup)
                {
                    String originFilePath = Path.Combine(Context.ApplicationDirectory, packageInfo.FilePath);
                    Trace.WriteLine(String.Format(GetString2(13684), rollbackIndex, rollbackCount, originFilePath));
                    OnReport(String.Format(GetString2(13722), rollbackIndex, rollbackCount, packageInfo.FilePath), 0, 0);
                    rollbackIndex++;
                    try
                    {
                        // Overwrite is allowed, so the restore works whether or not a file is
                        // present at the original path.
                        File.Copy(packageInfo.BackupFileName, originFilePath, true);
                        Trace.WriteLine(GetString2(13766));
                    }
                    catch (Exception ex)
                    {
                        // A restore failure is only traced; the method still returns false because
                        // error is already set.
                        Trace.WriteLine("备份/回退资源出错:" + ex.Message);
                    }
                }
            }

            Trace.WriteLine(GetString2(13792));
            return !error;
        }

        /// <summary>
        /// 确保文件所在目录存在。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        private void EnsureDirectory(string filePath)
        {
            // For a file path such as app\plugins\a.dll this yields app\plugins; CreateDirectory
            // also creates any missing parent folders.
            string directory = Path.GetDirectoryName(filePath);
            if (Directory.Exists(directory)) return;
            Directory.CreateDirectory(directory);
        }
        #endregion
        #region 与主窗体通讯相关
        /// <summary>
        /// Updater的进度报告的事件。
        /// </summary>
        public event EventHandler<ReportEventArgs> Report
        {
            // Adds without a lock: combine into a new delegate, then publish it with
            // CompareExchange. If another thread changed the field in between, retry with its
            // value.
            add
            {
                EventHandler<ReportEventArgs> eh = reportHandle;
                EventHandler<ReportEventArgs> reportEventHandle;
                do
                {
                    reportEventHandle = eh;
                    EventHandler<ReportEventArgs> newReportHandle = (EventHandler<ReportEventArgs>)Delegate.Combine(reportEventHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref reportHandle, newReportHandle, reportEventHandle);
                } while (eh != reportEventHandle);
            }
            // Removal follows the same compare-and-retry loop, so concurrent adds and removes do
            // not lose each other's changes.
            remove
            {
                EventHandler<ReportEventArgs> eh = reportHandle;
                EventHandler<ReportEventArgs> reportEventHandle;
                do
                {
                    reportEventHandle = eh;
                    EventHandler<ReportEventArgs> newReportHandle = (EventHandler<ReportEventArgs>)Delegate.Remove(reportEventHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref reportHandle, newReportHandle, reportEventHandle);
                } while (eh != reportEventHandle);
            }
        }

        /// <summary>
        /// 内部触发Updater的进度报告的事件。
        /// </summary>
        /// <param name="msg">消息文本。</param>
        /// <param name="total">下载数量。</param>
        /// <param name="index">下载顺序。</param>
        private void OnReport(string msg, int total = 0, int index = 0)
        {
            // Does nothing when no listener is attached. Handlers run synchronously on the raising
            // thread, so a slow listener delays the update step that reports.
            if (reportHandle == null) return;
            reportHandle(this, new ReportEventArgs()
            {
                Msg = msg,
                Total = total,
                Index = index,
            });
        }

        /// <summary>
        /// Updater的更新结束的事件。
        /// </summary>
        public event EventHandler<CompleteEventArgs> Complete
        {
            // The same lock-free combine-and-retry pattern as Report.
            add
            {
                EventHandler<CompleteEventArgs> eh = completeHandle;
                EventHandler<CompleteEventArgs> _completeHandle;
                do
                {
                    _completeHandle = eh;
                    EventHandler<CompleteEventArgs> newCompleteHandle = (EventHandler<CompleteEventArgs>)Delegate.Combine(_completeHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref completeHandle, newCompleteHandle, _completeHandle);
                } while (eh != _completeHandle);
            }
            // The same lock-free remove-and-retry pattern as Report.
            remove
            {
                EventHandler<CompleteEventArgs> eh = completeHandle;
                EventHandler<CompleteEventArgs> _completeHandle;
                do
                {
                    _completeHandle = eh;
                    EventHandler<CompleteEventArgs> newCompleteHandle = (EventHandler<CompleteEventArgs>)Delegate.Remove(_completeHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref completeHandle, newCompleteHandle, _completeHandle);
                } while (eh != _completeHandle);
            }
        }

        /// <summary>
        /// 内部触发Updater的更新结束的事件。
        /// </summary>
        /// <param name="success">是否成功。</param>
        private void OnComplete(bool success)
        {
            // ThreadExec calls this once per run, at its very end, on the worker thread.
            if (completeHandle == null) return;
            completeHandle(this, new CompleteEventArgs()
            {
                Success = success,
            });
        }

        /// <summary>
        /// Updater的错误的事件。
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error
        {
            // The same lock-free combine-and-retry pattern as Report.
            add
            {
                EventHandler<ErrorEventArgs> eh = errorHandle;
                EventHandler<ErrorEventArgs> _errorHandle;
                do
                {
                    _errorHandle = eh;
                    EventHandler<ErrorEventArgs> newErrorHandle = (EventHandler<ErrorEventArgs>)Delegate.Combine(_errorHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref errorHandle, newErrorHandle, _errorHandle);
                } while (eh != _errorHandle);
            }
            // The same lock-free remove-and-retry pattern as Report.
            remove
            {
                EventHandler<ErrorEventArgs> eh = errorHandle;
                EventHandler<ErrorEventArgs> _errorHandle;
                do
                {
                    _errorHandle = eh;
                    EventHandler<ErrorEventArgs> newErrorHandle = (EventHandler<ErrorEventArgs>)Delegate.Remove(_errorHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref errorHandle, newErrorHandle, _errorHandle);
                } while (eh != _errorHandle);
            }
        }

        /// <summary>
        /// 内部触发Updater的错误的事件。
        /// </summary>
        /// <param name="msg">消息文本。</param>
        /// <param name="ex">异常对象。</param>
        private void OnError(string msg, Exception ex)
        {
            // Msg carries the text meant for the user, and Exception carries the original cause.
            if (errorHandle == null) return;
            errorHandle(this, new ErrorEventArgs()
            {
                Exception = ex,
                Msg = msg,
            });
        }

        /// <summary>
        /// Updater的更新发现的事件。
        /// </summary>
        public event EventHandler<UpdateFoundEventArgs> UpdateFound
        {
            // The same lock-free combine-and-retry pattern as Report.
            add
            {
                EventHandler<UpdateFoundEventArgs> eh = updateFoundHandle;
                EventHandler<UpdateFoundEventArgs> _updateFoundHandle;
                do
                {
                    _updateFoundHandle = eh;
                    EventHandler<UpdateFoundEventArgs> newUpdateFoundHandle = (EventHandler<UpdateFoundEventArgs>)Delegate.Combine(_updateFoundHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateFoundHandle, newUpdateFoundHandle, _updateFoundHandle);
                } while (eh != _updateFoundHandle);
            }
            // The same lock-free remove-and-retry pattern as Report.
            remove
            {
                EventHandler<UpdateFoundEventArgs> eh = updateFoundHandle;
                EventHandler<UpdateFoundEventArgs> _updateFoundHandle;
                do
                {
                    _updateFoundHandle = eh;
                    EventHandler<UpdateFoundEventArgs> newUpdateFoundHandle = (EventHandler<UpdateFoundEventArgs>)Delegate.Remove(_updateFoundHandle, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref updateFoundHandle, newUpdateFoundHandle, _updateFoundHandle);
                } while (eh != _updateFoundHandle);
            }
        }

        /// <summary>
        /// 内部触发Updater的更新发现的事件。
        /// </summary>
        public void OnUpdateFound()
        {
            // This reads Context.UpdateInfo, so GetUpdateInfo must have parsed a description
            // first. The remote version is passed as the document's text, the local one from the
            // parsed Version, and the update time uses a fixed format.
            if (updateFoundHandle == null) return;
            updateFoundHandle(this, new UpdateFoundEventArgs()
            {
                LocalVersion = Context.LocalAppVersion.ToString(),
                RemoteVersion = Context.UpdateInfo.AppVersion,
                UpdateContent = Context.UpdateInfo.Description,
                UpdateTime = Context.UpdateInfo.UpdateTime.ToString("yyyy/MM/dd HH:mm:ss"),
                AppName = Context.UpdateInfo.AppName,
            });
        }
        #endregion

    }
}
