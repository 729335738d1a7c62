/*
 * A test fixture that serves head and package bytes over HttpListener on a free loopback port. It
 * also creates the app folder, zips packages, serializes the head file, and drives the WUpdater
 * singleton through one update until Complete fires. Files maps request names to bytes, and
 * Requests records every name asked for, including those answered with 404. Test parallelization
 * is off for the assembly because all tests share the singleton and TempRoot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Updater.Model;
using Updater.Model.Events;
using Updater.Update;
using Updater.Util;
using Xunit;
using ErrorEventArgs = Updater.Model.Events.ErrorEventArgs;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Updater.Tests
{
    /// <summary>
    /// 在127.0.0.1上提供头文件及更新包的HTTP服务，并为测试准备应用目录。
    /// </summary>
    public class UpdateServer : IDisposable
    {
        /// <summary>
        /// 所有测试共用的临时目录：WUpdater的上下文只记住第一次给出的目录。
        /// </summary>
        public static readonly string TempRoot = Path.Combine(Path.GetTempPath(), "UpdaterTests", "temp");

        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;

        /// <summary>
        /// Keys are URL paths without the leading slash, such as head.xml or b.txt.zip.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Requests also serves as the lock for Files, because requests are handled on pool
        /// threads.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        public readonly List<ErrorEventArgs> Errors = new List<ErrorEventArgs>();
        /// <summary>
        /// Each server gets a unique folder, so app folders from different tests never collide.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "UpdaterTests", Guid.NewGuid().ToString("N"));
        public readonly UpdateInfo Head = new UpdateInfo
        {
            AppName = "Demo",
            AppVersion = "1.2.0.0",
            Description = "修复若干问题 #<<BASE>>$",
            UpdateTime = new DateTime(2026, 12, 1, 10, 0, 0),
            Packages = new List<PackageInfo>(),
        };

        public UpdateServer()
        {
            Directory.CreateDirectory(AppRoot);
            // The script writes started.txt next to itself when it runs.
            File.WriteAllText(AppFile, "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n");
            // Binding to port 0 lets the system choose a free port. The port is then released and
            // handed to HttpListener.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/";
            tcp.Stop();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Serve runs on a pool thread and loops until the listener stops.
            Task.Run(() => Serve());
        }

        public string AppRoot => Path.Combine(Root, "app");
        public string AppFile => Path.Combine(AppRoot, "app.sh");

        public string AppPath(string filePath) => Path.Combine(AppRoot, filePath);

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the loop.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Each request is handled on its own task, so parallel downloads do not queue
                // behind one another.
                Task.Run(() =>
                {
                    string name = context.Request.Url.AbsolutePath.TrimStart('/');
                    byte[] data;
                    lock (Requests)
                    {
                        Requests.Add(name);
                        Files.TryGetValue(name, out data);
                    }
                    // An unknown name gets 404, which the updater treats as a failed download.
                    if (data == null) context.Response.StatusCode = 404;
                    else context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                });
            }
        }

        /// <summary>
        /// 生成更新包(压缩文件，按头文件的密码加密)，并在头文件中加入其信息。
        /// </summary>
        public PackageInfo AddPackage(string filePath, string content, UpdateMethod method = 0, FileVerificationLevel level = FileVerificationLevel.Hash)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream zip = new ZipOutputStream(ms))
            {
                // The password must be set before PutNextEntry for the entry to be encrypted.
                if (!string.IsNullOrEmpty(Head.PackagePassword)) zip.Password = Head.PackagePassword;
                zip.PutNextEntry(new ZipEntry(filePath));
                zip.Write(bytes, 0, bytes.Length);
            }
            PackageInfo package = new PackageInfo
            {
                FilePath = filePath,
                PackageName = filePath.Replace('/', '_') + ".zip",
                Method = method,
                VerificationLevel = level,
                FileHash = BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", ""),
                Version = "1.0.0.0",
                FileSize = bytes.Length,
                PackageSize = ms.ToArray().Length,
            };
            // Disposing the zip stream finishes the archive. ToArray still works on the closed
            // MemoryStream.
            Files[package.PackageName] = ms.ToArray();
            Head.Packages.Add(package);
            return package;
        }

        /// <summary>
        /// 发布头文件，可选gzip压缩。
        /// </summary>
        public void Publish(string name = "head.xml", bool gzip = false)
        {
            // The head is serialized only at this point, so later changes to Head need another
            // Publish.
            byte[] data = Encoding.UTF8.GetBytes(XMLSerializeHelper.XmlSerilize(Head));
            if (gzip)
            {
                MemoryStream ms = new MemoryStream();
                // Disposing the GZipStream before ToArray writes the end of the gzip data.
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(data, 0, data.Length);
                data = ms.ToArray();
            }
            Files[name] = data;
        }

        /// <summary>
        /// Every test shares TempRoot. Two downloads run at once, and each package is tried again
        /// up to two times.
        /// </summary>
        public CmdInfo Cmd(string headName = "head.xml")
        {
            return new CmdInfo
            {
                UrlTemplate = prefix + "{0}",
                HeadXmlFileName = headName,
                AppFullFileName = AppFile,
                AppRootPath = AppRoot,
                UpdateTempRoot = TempRoot,
                MultipleDownloadCount = 2,
                MaxRetryDownloadCount = 2,
            };
        }

        /// <summary>
        /// 用WUpdater执行一次完整更新，返回Complete事件的结果。
        /// </summary>
        public bool Run(CmdInfo cmd)
        {
            WUpdater updater = WUpdater.Instance;
            bool success = false;
            ManualResetEvent completedEvent = new ManualResetEvent(false);
            // Both handlers are attached before Start and removed in finally, so later runs on the
            // singleton do not fire them.
            EventHandler<ErrorEventArgs> errorHandle = (s, e) => Errors.Add(e);
            EventHandler<CompleteEventArgs> completeHandle = (s, e) => { success = e.Success; completedEvent.Set(); };
            updater.Error += errorHandle;
            updater.Complete += completeHandle;
            try
            {
                updater.Context.CmdInfo = cmd;
                updater.Start();
                // Waits up to 60 s for Complete, and the assertion fails on timeout.
                Assert.True(completedEvent.WaitOne(60000), "更新超时");
            }
            finally
            {
                updater.Error -= errorHandle;
                updater.Complete -= completeHandle;
                // This runs even on failure, so the next Start does not find the worker thread
                // still busy.
                WaitIdle();
            }
            return success;
        }

        /// <summary>
        /// 等待WUpdater的处理线程结束，下一次Start才不会因线程仍在运行而失败。
        /// </summary>
        public static void WaitIdle()
        {
            // Reads WUpdater's private thread field by reflection. It is null if Start has never
            // run, in which case ?. skips the Join.
            Thread thread = (Thread)typeof(WUpdater).GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WUpdater.Instance);
            thread?.Join(10000);
        }

        public void Dispose()
        {
            // Waits for the updater thread to finish before closing the listener.
            WaitIdle();
            listener.Close();
        }
    }
}
