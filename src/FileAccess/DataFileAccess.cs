using System;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>The file access of the start: tells its listeners when the data file has been opened and before it closes.</summary>
    public class DataFileAccess : IFileAccess
    {
        public string Filename { get; private set; }

        public bool IsOpen { get; private set; }

        public event EventHandler<FileEventArgs> FileEvent;

        public void Open(string filename)
        {
            Filename = filename;
            IsOpen = true;
            FileEvent?.Invoke(this, new FileEventArgs(FileEventReason.AfterOpen));
        }

        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }
            FileEvent?.Invoke(this, new FileEventArgs(FileEventReason.BeforeClose));
            IsOpen = false;
            Filename = null;
        }
    }
}
