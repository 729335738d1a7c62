using System;

namespace Updater.Model
{
    /// <summary>
    /// 判断本地文件是否需要更新的校验方式。
    /// </summary>
    [Flags]
    public enum FileVerificationLevel
    {
        /// <summary>比较文件哈希</summary>
        Hash = 1,
        /// <summary>比较文件版本</summary>
        Version = 2,
        /// <summary>比较文件大小</summary>
        Size = 4,
    }
}
