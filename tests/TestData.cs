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

        private readonly Action<IUnityContainer> _module;

        /// <param name="module">Registers the program's modules in its container before each open, as the program does.</param>
        public TestData(Action<IUnityContainer> module = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "dalranex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            DataFile = Path.Combine(Folder, "Daten.xml");
            _module = module;
            Reopen();
        }

        public string Folder { get; }

        public string DataFile { get; }

        public IUnityContainer Container { get; private set; }

        /// <summary>Closes the data file and opens it again through the start.</summary>
        public void Reopen()
        {
            var container = new UnityContainer();
            _module?.Invoke(container);
            Container = DalraNexStart.Open(DataFile, container);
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
