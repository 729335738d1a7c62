/*
 * Holds the deserialized head file: the application's name, version, notes and optional package
 * password, plus one PackageInfo entry for each file that may be updated.
 */
using System;
using System.Collections.Generic;

namespace Updater.Model
{
    /// <summary>
    /// 远程版本包头文件(head XML)的内容。
    /// </summary>
    public class UpdateInfo
    {
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string Description { get; set; }
        public DateTime UpdateTime { get; set; }
        /// <summary>
        /// 更新包的解压密码，为空时不加密。
        /// </summary>
        public string PackagePassword { get; set; }
        public List<PackageInfo> Packages { get; set; }
    }
}
