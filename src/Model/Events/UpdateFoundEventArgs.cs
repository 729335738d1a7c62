/*
 * Event data describing a found update: the local and remote versions, its content, its time and
 * the application name, all kept as strings.
 */
using System;

namespace Updater.Model.Events
{
    public class UpdateFoundEventArgs : EventArgs
    {
        public string LocalVersion { get; set; }
        public string RemoteVersion { get; set; }
        public string UpdateContent { get; set; }
        public string UpdateTime { get; set; }
        public string AppName { get; set; }
    }
}
