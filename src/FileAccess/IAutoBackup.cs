using System;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>A backup copy of the open data file.</summary>
    public interface IAutoBackup : IDisposable
    {
        /// <summary>Copies the data file to <see cref="CopyFilename"/>.</summary>
        void CreateCopy();

        /// <summary>The full path of the copy, null before <see cref="CreateCopy"/>.</summary>
        string CopyFilename { get; }
    }
}
