using System;

namespace Updater.Model
{
    /// <summary>
    /// 文件的更新方式。
    /// </summary>
    [Flags]
    public enum UpdateMethod
    {
        /// <summary>总是更新</summary>
        Always = 1,
        /// <summary>本地文件已存在时跳过</summary>
        SkipIfExists = 2,
        /// <summary>本地文件不存在时跳过</summary>
        SkipIfNotExist = 4,
    }
}
