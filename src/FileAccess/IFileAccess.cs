using System;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>The program's access to its open data file.</summary>
    public interface IFileAccess
    {
        /// <summary>Raised around opening, saving and closing the data file.</summary>
        event EventHandler<FileEventArgs> FileEvent;

        /// <summary>The full path of the open data file.</summary>
        string Filename { get; }

        bool IsOpen { get; }

        /// <summary>A backup of the open data file; the copy is made by <see cref="IAutoBackup.CreateCopy"/>.</summary>
        IAutoBackup CreateAutoBackup();
    }
}
