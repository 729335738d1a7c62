/*
 * Event data carrying an exception together with a text message.
 */
using System;

namespace Updater.Model.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public string Msg { get; set; }
    }
}
