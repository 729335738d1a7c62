/*
 * Progress event data holding a message, an index and a total count.
 */
using System;

namespace Updater.Model.Events
{
    public class ReportEventArgs : EventArgs
    {
        public string Msg { get; set; }
        public int Total { get; set; }
        public int Index { get; set; }
    }
}
