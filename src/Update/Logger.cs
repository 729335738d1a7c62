/*
 * Turns trace output into timestamped text entries and appends each one to a single log file on
 * every call. All six overrides pass their input through one shared formatter and then write the
 * result, so each call produces exactly one entry.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Updater.Update
{
    public class LogerTraceListener : TraceListener
    {
        /// <summary>
        /// Path of the log file; set once in the constructor and used by every write.
        /// </summary>
        private string saveFullPath;
        public LogerTraceListener(string savePath)
        {
            saveFullPath = savePath;
        }

        /// <summary>
        /// Write and WriteLine give the same output, because the formatted entry always starts and
        /// ends with a line break. File.AppendAllText creates the file if it is missing.
        /// </summary>
        public override void Write(string message)
        {
            message = FormatMessage(message, "");
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        public override void Write(object obj)
        {
            var message = FormatMessage(obj, "");
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        public override void WriteLine(object obj)
        {
            var message = FormatMessage(obj, "");
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        public override void WriteLine(string message)
        {
            message = FormatMessage(message, "");
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        public override void WriteLine(object obj, string category)
        {
            var message = FormatMessage(obj, category);
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        public override void WriteLine(string message, string category)
        {
            message = FormatMessage(message, category);
            System.IO.File.AppendAllText(saveFullPath, message);
        }

        /// <summary>
        /// Builds one entry from a line break, a local-time stamp line, an optional 【category】
        /// prefix, and the body. For example, WriteLine("done", "Net") yields "\r\n 时间：…
        /// \r\n【Net】done\r\n".
        /// </summary>
        private string FormatMessage(object obj, string category)
        {
            Exception ex = null;
            var str = new StringBuilder();
            var time = DateTime.Now;
            str.AppendFormat("\r\n 时间：{0} \r\n",time.ToString("yyyy-MM-dd:hh:mm:ss"));
            if (!string.IsNullOrEmpty(category)) //类别不是空则追加类别名称
                str.AppendFormat("【{0}】", category);
            // Exceptions log only their message and stack trace; other objects use ToString().
            if (obj is Exception) //如果是异常类型，则抛出异常的消息和堆栈
            {
                ex = (Exception)obj;
                str.Append(ex.Message + "\r\n");
                str.Append(ex.StackTrace + "\r\n");
            }
            else
            {
                str.Append(obj.ToString() + "\r\n");
            }
            return str.ToString();
        }
    }
}
