/*
 * Describes one file to update and the package that carries it. The properties without XmlIgnore
 * are read from the head file, and the XmlIgnore ones hold download state while the program runs.
 * LocalSavePath, SourceUri and IsLocalFileValid are all computed from Context, so Context must be
 * set before any of them is read.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Updater.Model
{
    /// <summary>
    /// 需要更新的单个文件及其更新包的信息。
    /// </summary>
    public class PackageInfo
    {
        /// <summary>
        /// 文件相对于应用程序根目录的路径，也是文件在更新包中的路径。
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 服务器上更新包的名称，代入UrlTemplate。
        /// </summary>
        public string PackageName { get; set; }
        public UpdateMethod Method { get; set; }
        public FileVerificationLevel VerificationLevel { get; set; }
        public string FileHash { get; set; }
        public string Version { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// PackageSize is the length of the compressed package, and IsLocalFileValid compares the
        /// downloaded file against it. FileSize is the length of the file after it is unpacked.
        /// </summary>
        public long PackageSize { get; set; }

        [XmlIgnore]
        public UpdateContext Context { get; set; }
        [XmlIgnore]
        public int Id { get; set; }
        [XmlIgnore]
        public Exception LastError { get; set; }
        [XmlIgnore]
        public int RetryCount { get; private set; }
        [XmlIgnore]
        public bool IsDownloading { get; set; }
        [XmlIgnore]
        public bool IsDownloaded { get; set; }
        [XmlIgnore]
        public long DownloadedSize { get; set; }
        [XmlIgnore]
        public string BackupFileName { get; set; }

        /// <summary>
        /// 更新包下载到本地的路径
        /// </summary>
        [XmlIgnore]
        public string LocalSavePath => Path.Combine(Context.UpdateTempRoot, PackageName);

        /// <summary>
        /// 更新包的下载地址
        /// </summary>
        [XmlIgnore]
        public string SourceUri => Context.GetRemotePackageUrl(PackageName);

        /// <summary>
        /// 下载的更新包是否完整，尚未下载时为null
        /// </summary>
        [XmlIgnore]
        public bool? IsLocalFileValid => File.Exists(LocalSavePath) ? new FileInfo(LocalSavePath).Length == PackageSize : (bool?)null;

        /// <summary>
        /// 下载失败次数加一
        /// </summary>
        public void IncreaseFailureCounter()
        {
            // The setter is private, so this is the only way RetryCount changes, and it only ever
            // goes up.
            RetryCount++;
        }
    }
}
