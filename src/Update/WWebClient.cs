using System.Net;

namespace Updater.Update
{
    /// <summary>
    /// 带空闲状态的下载客户端。
    /// </summary>
    public class WWebClient : WebClient
    {
        /// <summary>
        /// 是否空闲，可以开始新的下载
        /// </summary>
        public bool IsFree { get; set; }
        /// <summary>
        /// 上次报告下载进度的时间(Environment.TickCount)
        /// </summary>
        public int Tick { get; set; }
    }
}
