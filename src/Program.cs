/*
 * Reads a CmdInfo from the XML file named in the first argument, hands it to the shared WUpdater
 * and starts it. Attached handlers print progress, found updates and errors. The completion
 * handler records the result and releases the wait that blocks Main, so the exit code is 0 only on
 * reported success.
 */
using System;
using System.IO;
using System.Threading;
using Updater.Model;
using Updater.Model.Events;
using Updater.Update;
using Updater.Util;
using ErrorEventArgs = Updater.Model.Events.ErrorEventArgs;

namespace Updater
{
    /// <summary>
    /// 命令行启动入口，驱动WUpdater并打印其事件。
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// 读取命令文件并执行更新。
        /// </summary>
        /// <param name="args">args[0]为CmdInfo的XML命令文件路径。</param>
        /// <returns>更新成功返回0，否则返回1。</returns>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("用法: mono Updater.exe cmd.xml");
                return 1;
            }

            WUpdater updater = WUpdater.Instance;
            bool success = false;
            // Starts unset, so the wait after Start blocks until the Complete handler calls Set.
            ManualResetEvent completedEvent = new ManualResetEvent(false);
            EventHandler<ReportEventArgs> reportHandle = (s, e) => Console.WriteLine(e.Msg);
            EventHandler<UpdateFoundEventArgs> updateFoundHandle = (s, e) => Console.WriteLine("发现更新: {0} {1} -> {2} ({3})\n{4}", e.AppName, e.LocalVersion, e.RemoteVersion, e.UpdateTime, e.UpdateContent);
            EventHandler<ErrorEventArgs> errorHandle = (s, e) => Console.WriteLine("{0} {1}", e.Msg, e.Exception == null ? "" : e.Exception.Message);
            EventHandler<CompleteEventArgs> completeHandle = (s, e) =>
            {
                // The captured variable carries the outcome from the handler back to Main after
                // the wait.
                success = e.Success;
                Console.WriteLine(e.Success ? "更新完成" : "更新失败");
                completedEvent.Set();
            };
            updater.Report += reportHandle;
            updater.UpdateFound += updateFoundHandle;
            updater.Error += errorHandle;
            updater.Complete += completeHandle;
            try
            {
                updater.Context.CmdInfo = XMLSerializeHelper.XmlDeserializeFromString<CmdInfo>(File.ReadAllText(args[0]));
                updater.Start();
                completedEvent.WaitOne();
                // An exception from launching the updated app, reading the file or deserializing
                // it is printed and returns 1.
                if (success) updater.Context.RunUpdatedApp();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Runs on every exit path, so the shared instance keeps none of these handlers.
                updater.Report -= reportHandle;
                updater.UpdateFound -= updateFoundHandle;
                updater.Error -= errorHandle;
                updater.Complete -= completeHandle;
            }
            return success ? 0 : 1;
        }
    }
}
