/*
 * Event data reporting whether an update run ended in success.
 */
using System;

namespace Updater.Model.Events
{
    public class CompleteEventArgs : EventArgs
    {
        public bool Success { get; set; }
    }
}
