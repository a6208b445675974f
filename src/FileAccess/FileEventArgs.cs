/*
 * Carries the reason of one file event; FileAccessService hands the same instance to every
 * listener.
 */
using System;

namespace Rendazo.DalraNex.Services.FileAccess
{
    public class FileEventArgs : EventArgs
    {
        public FileEventArgs(FileEventReason reason)
        {
            Reason = reason;
        }

        public FileEventReason Reason { get; }
    }
}
