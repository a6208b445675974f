using System;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>The program's access to its open data file.</summary>
    public interface IFileAccess
    {
        /// <summary>The full path of the open data file.</summary>
        string Filename { get; }

        /// <summary>True while a data file is open.</summary>
        bool IsOpen { get; }

        /// <summary>Tells of the opening and closing of the data file.</summary>
        event EventHandler<FileEventArgs> FileEvent;
    }
}
