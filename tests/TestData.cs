using System;
using System.IO;
using Rendazo.DalraNex.Services;
using Unity;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>A fresh data file in its own folder, opened through the start.</summary>
    public sealed class TestData : IDisposable
    {
        static TestData()
        {
            // The settings files of the start go to a folder of this run, not to the user's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "dalranex-tests", "appdata-" + Guid.NewGuid().ToString("N")));
        }

        public TestData()
        {
            Folder = Path.Combine(Path.GetTempPath(), "dalranex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DataFile = Path.Combine(Folder, "Daten.xml");
            Container = DalraNexStart.Open(DataFile);
        }

        public string Folder { get; }

        public string DataFile { get; }

        public IUnityContainer Container { get; private set; }

        /// <summary>Closes the data file and opens it again through the start.</summary>
        public void Reopen()
        {
            Container = DalraNexStart.Open(DataFile);
        }

        public void Dispose()
        {
            DalraNexStart.Close();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>The start sets statics, so the tests that use it run one after another.</summary>
    [CollectionDefinition("Start")]
    public class StartCollection
    {
    }
}
