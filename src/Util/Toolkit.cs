/*
 * Static helpers for an updater that convert paths between absolute and directory-relative forms,
 * read a file's four-part version, test bits in the FileVerificationLevel and UpdateMethod flag
 * enums, compute an MD5 hex digest of a file and unpack gzip data held in memory. The methods
 * share no state and need no particular call order.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using Updater.Model;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Updater.Util
{
    /// <summary>
    /// 工具函数集合。
    /// </summary>
    public class Toolkit
    {
        /// <summary>
        /// 取得指定路径的相对路径。
        /// </summary>
        /// <param name="path">目标路径。</param>
        /// <param name="dir">比较参考绝对目录路径。</param>
        /// <returns>相对路径。</returns>
        public static string MakeRelativePath(string path, string dir)
        {
            // Forward slashes are normalised first so that the trailing-separator check below
            // looks for the right character.
            dir = dir.Replace('/', Path.DirectorySeparatorChar); // 改成 Windows 風格

            // Without the trailing separator the Uri treats the last segment as a file, so for
            // C:\app and C:\app\bin\x.dll the result would be app/bin/x.dll instead of bin/x.dll.
            if (!dir.EndsWith(Path.DirectorySeparatorChar.ToString())) // 加上最後一個 '\'
            {
                dir = dir + Path.DirectorySeparatorChar;
            }

            Uri pathUri = new Uri(path, UriKind.Absolute);
            Uri dirUri = new Uri(dir, UriKind.Absolute);

            // The relative URI uses '/' separators, so the returned path does too, for example
            // bin/x.dll rather than bin\x.dll.
            Uri relativeUri = dirUri.MakeRelativeUri(pathUri);
            string relativePath = relativeUri.ToString();

            // Uri escapes characters such as spaces (%20), so the string is decoded back into a
            // readable file path.
            relativePath = System.Web.HttpUtility.UrlDecode(relativePath, System.Text.Encoding.UTF8);

            return relativePath;
        }

        /// <summary>
        /// 取得指定路径的绝对路径。
        /// </summary>
        /// <param name="relativePath">目标路径。</param>
        /// <param name="dir">相对目录路径。</param>
        /// <returns>绝对路径。</returns>
        public static string MakeAbsolutePath(string relativePath, string dir)
        {
            // If relativePath is already rooted, Path.Combine returns it unchanged and dir is
            // ignored.
            string path = Path.Combine(dir, relativePath);
            // GetFullPath resolves '.' and '..' segments, so ..\lib\a.dll against C:\app\bin
            // becomes C:\app\lib\a.dll.
            return Path.GetFullPath(path);
        }
        /// <summary>
        /// 取得檔案版本。
        /// </summary>
        /// <param name="filePath">檔案路徑。</param>
        /// <returns>檔案版本。</returns>
        public static Version GetFileVersion(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);

                // The version is built from the file's version resource, not the product version,
                // as major.minor.build.private.
                Version fileVersion = new Version(versionInfo.FileMajorPart
                    , versionInfo.FileMinorPart
                    , versionInfo.FileBuildPart
                    , versionInfo.FilePrivatePart);

                return fileVersion;
            }
            else
            {
                // A missing file raises an exception instead of returning a default version, so
                // callers must check for the file or catch the exception.
                throw new FileNotFoundException(filePath);
            }
        }
        /// <summary>
        /// 檢查是否有指定的驗證方式。
        /// </summary>
        /// <param name="method">檔案驗證方式。</param>
        /// <param name="targetMethod">欲檢查的驗證方式。</param>
        /// <returns>有指定的驗證方式則為true，反之為false。</returns>
        public static bool HasMethod(FileVerificationLevel method, FileVerificationLevel targetMethod)
        {
            // This is true when the two values share any flag bit, so a target that combines
            // several flags matches if even one of them is set.
            return (method & targetMethod) > 0;
        }
        /// <summary>
        /// 檢查是否有指定的更新方式。
        /// </summary>
        /// <param name="method">檔案更新方式。</param>
        /// <param name="targetMethod">欲檢查的更新方式。</param>
        /// <returns>有指定的更新方式則為true，反之為false。</returns>
        public static bool HasMethod(UpdateMethod method, UpdateMethod targetMethod)
        {
            return (method & targetMethod) > 0;
        }

        /// <summary>
        /// 產生檔案的MD5值。
        /// </summary>
        /// <param name="filePath">檔名。</param>
        /// <returns>檔案的MD5值。</returns>
        public static string GetFileHash(string filePath)
        {
            MD5 md5 = MD5.Create();
            // The whole file is read into memory and the 16-byte digest becomes 32 uppercase hex
            // characters with no dashes.
            return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(filePath)))
                .Replace("-", "")
                .ToUpper();
        }
        /// <summary>
        /// 解壓gzip位元陣列。
        /// </summary>
        /// <param name="data">gzip位元陣列。</param>
        /// <returns>解壓後的位元陣列。</returns>
        internal static byte[] DecompressGZip(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                ms.Seek(0, SeekOrigin.Begin);
                using (MemoryStream ds = new MemoryStream())
                {
                    using (GZipStream gs = new GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
                    {
                        Byte[] bs = new Byte[1024];
                        Int32 cnt = 0;

                        // The data is copied in 1024-byte chunks until Read returns 0, which marks
                        // the end of the gzip stream.
                        while ((cnt = gs.Read(bs, 0, bs.Length)) > 0)
                        {
                            ds.Write(bs, 0, cnt);
                        }
                        ds.Close();

                        // MemoryStream.ToArray still returns the buffered bytes after Close, so
                        // the order of these two lines works.
                        return ds.ToArray();
                    }
                }
            }
        }
    }
}
