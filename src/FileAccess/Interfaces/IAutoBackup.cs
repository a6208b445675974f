using System;

namespace Rendazo.DalraNex.Services.FileAccess.Interfaces
{
    /// <summary>A copy of the open data file; disposing it keeps the copy.</summary>
    public interface IAutoBackup : IDisposable
    {
        /// <summary>The full path of the copy, once it is made.</summary>
        string CopyFilename { get; }

        void CreateCopy();
    }
}
