/*
 * End-to-end tests that run the shared WUpdater singleton against a local UpdateServer. They cover
 * a full update, the command-file entry point, update checking, logging, and the path, hash and
 * XML helpers. Each server test fills an app folder, adds packages, publishes the head file, runs
 * the updater, and then checks the app files and the server's request log. Because WUpdater is a
 * singleton, tests that change its handlers or CmdInfo undo those changes in finally blocks.
 */
using System;
using System.IO;
using System.Threading;
using Updater.Model;
using Updater.Model.Events;
using Updater.Update;
using Updater.Util;
using Xunit;

namespace Updater.Tests
{
    /// <summary>
    /// 每项功能一个简短测试。
    /// </summary>
    public class FeatureTests
    {
        [Fact]
        public void Update_ReplacesChangedAndAddsMissingFiles_ThenRemovesTempFolders()
        {
            using (UpdateServer server = new UpdateServer())
            {
                // b.txt holds stale content, so its hash differs from the package. c.txt already
                // matches its package, and sub/a.txt is missing, so it must be created inside a
                // new subfolder.
                File.WriteAllText(server.AppPath("b.txt"), "old b");
                File.WriteAllText(server.AppPath("c.txt"), "same c");
                server.AddPackage("sub/a.txt", "new a");
                server.AddPackage("b.txt", "new b");
                server.AddPackage("c.txt", "same c");
                server.Publish();

                Assert.True(server.Run(server.Cmd()));

                Assert.Equal("new a", File.ReadAllText(server.AppPath("sub/a.txt")));
                Assert.Equal("new b", File.ReadAllText(server.AppPath("b.txt")));
                // c.txt's hash already matches, so its package is never fetched.
                Assert.DoesNotContain("c.txt.zip", server.Requests);
                // After a successful update, both the new-file folder and the backup folder are
                // removed.
                Assert.False(Directory.Exists(WUpdater.Instance.Context.UpdateNewFilePath));
                Assert.False(Directory.Exists(WUpdater.Instance.Context.UpdateBackupFilePath));
                // The downloaded package is deleted from TempRoot as well.
                Assert.False(File.Exists(Path.Combine(UpdateServer.TempRoot, "b.txt.zip")));
            }
        }

        [Fact]
        public void Program_RunsTheCommandFile_AndStartsTheApp()
        {
            using (UpdateServer server = new UpdateServer())
            {
                // The app is a shell script, and it needs the execute bit before it can be started
                // after the update.
                System.Diagnostics.Process.Start("chmod", "+x " + server.AppFile).WaitForExit();
                server.AddPackage("a.txt", "new a");
                server.Publish();
                CmdInfo cmd = server.Cmd();
                // This makes Main launch AppFullFileName once the update is done. The script then
                // writes started.txt next to itself.
                cmd.ExecuteAfterUpdated = true;
                string cmdFile = Path.Combine(server.Root, "cmd", "cmd.xml");
                XMLSerializeHelper.XmlSerilizeToFile(cmd, cmdFile);

                // Main takes the path of a serialized CmdInfo and returns 0 on success.
                Assert.Equal(0, Program.Main(new[] { cmdFile }));

                Assert.Equal("new a", File.ReadAllText(server.AppPath("a.txt")));
                // The app starts asynchronously, so this polls up to 100 times at 100 ms, waiting
                // at most about 10 s.
                for (int i = 0; i < 100 && !File.Exists(server.AppPath("started.txt")); i++) Thread.Sleep(100);
                Assert.True(File.Exists(server.AppPath("started.txt")));
                // With no arguments, Main returns 1.
                Assert.Equal(1, Program.Main(new string[0]));
            }
        }

        [Fact]
        public void CheckUpdateSync_FindsNewerVersion_AndReportsIt()
        {
            using (UpdateServer server = new UpdateServer())
            {
                // The head is gzipped and named head.gz, and Cmd("head.gz") points the updater at
                // it.
                server.Publish("head.gz", gzip: true);
                UpdateFoundEventArgs found = null;
                EventHandler<UpdateFoundEventArgs> handle = (s, e) => found = e;
                // The handler is removed in finally so later tests on the singleton do not trigger
                // it.
                WUpdater.Instance.UpdateFound += handle;
                try
                {
                    Assert.True(WUpdater.CheckUpdateSync(server.Cmd("head.gz")));
                }
                finally
                {
                    WUpdater.Instance.UpdateFound -= handle;
                }
                Assert.Equal("Demo", found.AppName);
                Assert.Equal("0.0.0.0", found.LocalVersion);
                Assert.Equal("1.2.0.0", found.RemoteVersion);
                // UpdateTime is reported with slashes in the date and a 24-hour time.
                Assert.Equal("2026/12/01 10:00:00", found.UpdateTime);
                // The marker at the end of Head.Description is expected to be replaced by a string
                // resource, not shown as written.
                Assert.Equal("修复若干问题 " + StringResources.StringResources.GetString(11736), found.UpdateContent);

                server.Head.AppVersion = "0.0.0.0";
                server.Publish();
                Assert.False(WUpdater.CheckUpdateSync(server.Cmd()));
            }
        }

        [Fact]
        public void Trace_GoesToLogFileAndConsole()
        {
            using (UpdateServer server = new UpdateServer())
            {
                server.AddPackage("a.txt", "new a");
                server.Publish();
                CmdInfo cmd = server.Cmd();
                // The log goes into a subfolder that does not exist yet.
                cmd.LogFile = Path.Combine(server.Root, "log", "update.log");
                TextWriter error = Console.Error;
                StringWriter console = new StringWriter();
                // Console.Error is redirected so the text from the console logger can be captured.
                Console.SetError(console);
                WUpdater.Instance.Context.EnableConsoleLogger(true);
                try
                {
                    Assert.True(server.Run(cmd));
                }
                finally
                {
                    WUpdater.Instance.Context.EnableConsoleLogger(false);
                    Console.SetError(error);
                    // CmdInfo is reset to one with no log file, so later tests do not keep writing
                    // to this log.
                    WUpdater.Instance.Context.CmdInfo = server.Cmd();
                }
                string log = File.ReadAllText(cmd.LogFile);
                // The log records the head URL, built by putting head.xml into the {0} slot.
                Assert.Contains("请求远程确认文件:" + cmd.UrlTemplate.Replace("{0}", "head.xml"), log);
                Assert.Contains("解压完毕", log);
                Assert.Contains("解压完毕", console.ToString());
            }
        }

        [Fact]
        public void Toolkit_PathsUndoEachOther_AndReadsHashAndVersion()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UpdaterTests", "toolkit");
            string path = Path.Combine(dir, "sub", "a b.txt");
            string relative = Toolkit.MakeRelativePath(path, dir);
            // The relative path uses '/' and keeps the space as it is. MakeAbsolutePath turns it
            // back into exactly the original path.
            Assert.Equal("sub/a b.txt", relative);
            Assert.Equal(path, Toolkit.MakeAbsolutePath(relative, dir));

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "abc");
            // The expected value is 32 uppercase hex digits with no dashes, the same form
            // AddPackage writes into FileHash.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Toolkit.GetFileHash(path));
            // The version is read from the updater's own assembly. A missing file throws
            // FileNotFoundException.
            Assert.Equal(new Version(1, 0, 0, 0), Toolkit.GetFileVersion(typeof(WUpdater).Assembly.Location));
            Assert.Throws<FileNotFoundException>(() => Toolkit.GetFileVersion(path + ".missing"));
        }

        [Fact]
        public void XmlSerializeHelper_WritesAndReads_AndGivesNullForBadXml()
        {
            // The folder is unique and not yet created, so XmlSerilizeToFile has to create it.
            string file = Path.Combine(Path.GetTempPath(), "UpdaterTests", Guid.NewGuid().ToString("N"), "cmd.xml");
            XMLSerializeHelper.XmlSerilizeToFile(new CmdInfo { UrlTemplate = "http://127.0.0.1/{0}", MaxRetryDownloadCount = 3 }, file);
            CmdInfo cmd = XMLSerializeHelper.XmlDeserializeFromString<CmdInfo>(File.ReadAllText(file));
            Assert.Equal("http://127.0.0.1/{0}", cmd.UrlTemplate);
            Assert.Equal(3, cmd.MaxRetryDownloadCount);
            // Truncated XML gives null instead of throwing.
            Assert.Null(XMLSerializeHelper.XmlDeserializeFromString<CmdInfo>("<CmdInfo>"));

            string current = Environment.CurrentDirectory;
            // This tests a bare file name with no folder part. The current directory is
            // process-wide, so it is restored in finally.
            Environment.CurrentDirectory = Path.GetDirectoryName(file);
            try
            {
                XMLSerializeHelper.XmlSerilizeToFile(cmd, "plain.xml");
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "plain.xml")));
        }
    }
}
