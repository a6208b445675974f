using System;
using System.Globalization;
using System.IO;
using Rendazo.DalraNex.Services.FileAccess.Interfaces;

namespace Rendazo.DalraNex.Services.FileAccess
{
    /// <summary>Copies a data file next to it, under its name with the time of the copy appended.</summary>
    public class AutoBackup : IAutoBackup
    {
        private readonly string _filename;

        public AutoBackup(string filename)
        {
            _filename = filename;
        }

        public string CopyFilename { get; private set; }

        public void CreateCopy()
        {
            var copy = _filename + ".bak-" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
            File.Copy(_filename, copy);
            CopyFilename = copy;
        }

        public void Dispose()
        {
        }
    }
}
