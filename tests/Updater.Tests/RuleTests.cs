/*
 * Tests the rules that decide which packages are downloaded, the reading of a gzipped head and
 * password-protected packages, and the failure paths. The failures covered are a remote version
 * that is not newer, a package missing on the server, a replace step that fails partway, and an
 * empty URL template. Failures are checked through Run returning false, a single Error event, and
 * the app folder being left as it was.
 */
using System;
using System.IO;
using System.Linq;
using Updater.Model;
using Updater.Update;
using Xunit;

namespace Updater.Tests
{
    /// <summary>
    /// 更新所依赖的规则、分支及错误处理。
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void PackageChoice_FollowsMethodAndVerificationLevel()
        {
            using (UpdateServer server = new UpdateServer())
            {
                // always.txt and same.txt start with the package content "new", while the others
                // start with "old".
                foreach (string name in new[] { "always.txt", "skipexists.txt", "hash.txt", "size.txt", "same.txt" })
                    File.WriteAllText(server.AppPath(name), name == "always.txt" || name == "same.txt" ? "new" : "old");
                File.Copy(typeof(WUpdater).Assembly.Location, server.AppPath("version.dll"));
                // Always fetches the package even though the local content already matches.
                server.AddPackage("always.txt", "new", UpdateMethod.Always);
                server.AddPackage("skipexists.txt", "new", UpdateMethod.SkipIfExists);
                // There is no local file, so SkipIfNotExist skips it and the file is never
                // created.
                server.AddPackage("skipnotexist.txt", "new", UpdateMethod.SkipIfNotExist);
                server.AddPackage("hash.txt", "new");
                server.AddPackage("version.dll", "new", 0, FileVerificationLevel.Version).Version = "2.0.0.0";
                // With the hash cleared, only size decides: the package content "newer" is 5 bytes
                // against the local 3, so the package is fetched.
                server.AddPackage("size.txt", "newer", 0, FileVerificationLevel.Size).FileHash = "";
                // Content, size and version all match on every checked level, so same.txt is not
                // requested.
                server.AddPackage("same.txt", "new", 0, FileVerificationLevel.Hash | FileVerificationLevel.Version | FileVerificationLevel.Size).Version = "0.0.0.0";
                server.Publish();

                Assert.True(server.Run(server.Cmd()));

                // Exactly these four packages are requested. hash.txt uses the default Hash level
                // and differs from its local copy.
                Assert.Equal(new[] { "always.txt.zip", "hash.txt.zip", "size.txt.zip", "version.dll.zip" },
                    server.Requests.Where(r => r.EndsWith(".zip")).OrderBy(r => r).ToArray());
                Assert.Equal("old", File.ReadAllText(server.AppPath("skipexists.txt")));
                Assert.False(File.Exists(server.AppPath("skipnotexist.txt")));
                Assert.Equal("newer", File.ReadAllText(server.AppPath("size.txt")));
                Assert.Equal("new", File.ReadAllText(server.AppPath("version.dll")));
            }
        }

        [Fact]
        public void GzippedHead_AndPasswordPackage_AreRead()
        {
            using (UpdateServer server = new UpdateServer())
            {
                // The password is set before AddPackage so the zip entry is encrypted, and the
                // head carries it so the updater can unpack.
                server.Head.PackagePassword = "secret";
                server.AddPackage("a.txt", "new a");
                server.Publish("head.gz", gzip: true);

                Assert.True(server.Run(server.Cmd("head.gz")));

                Assert.Equal("new a", File.ReadAllText(server.AppPath("a.txt")));
            }
        }

        [Fact]
        public void RemoteVersionNotNewer_RaisesError_AndFails()
        {
            using (UpdateServer server = new UpdateServer())
            {
                server.Head.AppVersion = "0.0.0.0";
                server.AddPackage("a.txt", "new a");
                server.Publish();

                Assert.False(server.Run(server.Cmd()));

                Assert.Single(server.Errors);
                Assert.DoesNotContain("a.txt.zip", server.Requests);
            }
        }

        [Fact]
        public void MissingPackage_IsRetried_ThenFailsWithAppUnchanged()
        {
            using (UpdateServer server = new UpdateServer())
            {
                File.WriteAllText(server.AppPath("b.txt"), "old b");
                server.AddPackage("b.txt", "new b");
                server.AddPackage("missing.txt", "new");
                // The package is taken off the server, so every request for it gets a 404.
                server.Files.Remove("missing.txt.zip");
                server.Publish();

                Assert.False(server.Run(server.Cmd()));

                // With MaxRetryDownloadCount 2, the package is requested 3 times: the first try
                // plus two retries.
                Assert.Equal(3, server.Requests.Count(r => r == "missing.txt.zip"));
                Assert.Single(server.Errors);
                // b.txt downloaded without trouble, but a failed download elsewhere means no file
                // is replaced.
                Assert.Equal("old b", File.ReadAllText(server.AppPath("b.txt")));
                Assert.False(File.Exists(server.AppPath("missing.txt")));
            }
        }

        [Fact]
        public void ReplaceFailure_RollsBackReplacedFiles()
        {
            using (UpdateServer server = new UpdateServer())
            {
                File.WriteAllText(server.AppPath("b.txt"), "old b");
                // A plain file named x blocks creating the folder x for x/y.txt, which makes the
                // replace step fail.
                File.WriteAllText(server.AppPath("x"), "a file where a folder is needed");
                server.AddPackage("b.txt", "new b");
                server.AddPackage("new.txt", "new");
                server.AddPackage("x/y.txt", "y");
                server.Publish();

                Assert.False(server.Run(server.Cmd()));

                // Files replaced before the failure are rolled back: b.txt gets its old content
                // back and the added new.txt is gone.
                Assert.Equal("old b", File.ReadAllText(server.AppPath("b.txt")));
                Assert.False(File.Exists(server.AppPath("new.txt")));
                Assert.Single(server.Errors);
            }
        }

        [Fact]
        public void EmptyUrlTemplate_StartThrows()
        {
            using (UpdateServer server = new UpdateServer())
            {
                CmdInfo cmd = server.Cmd();
                cmd.UrlTemplate = "";
                // CmdInfo is set directly because Start is called without going through Run.
                WUpdater.Instance.Context.CmdInfo = cmd;

                // Start rejects the empty template synchronously by throwing ArgumentException.
                Assert.Throws<ArgumentException>(() => WUpdater.Instance.Start());
            }
        }
    }
}
