/*
 * Checks the settings store and the path and recent-file helpers around it. Values are set in
 * machine, local and database scopes, saved and loaded through the settings file or through
 * Userdaten rows, and then compared. Recent files are opened and reloaded, folder helpers resolve
 * paths against the open data file, and program settings are copied to and from a view model.
 * These steps share static state such as Config and ProgrammEinstellungen, so the tests remove the
 * database entries they created before leaving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Data;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Interfaces;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class ConfigurationTests
    {
        [Fact]
        public void SettingsAreSavedAndReadBackFromTheSettingsFile()
        {
            using (new TestData())
            {
                // Each value is stored in its own scope, and only the Database scope ends up in
                // the Userdaten rows that Save fills.
                Config.SetProperty(Config.Scope.Machine, "Test", "Zahl", 42);
                Config.SetProperty(Config.Scope.LocalDir, "Test", "Text", "abc");
                Config.SetProperty(Config.Scope.Database, "Test", "Wahr", "True");
                Config.SetProperty(Config.Scope.Machine, "Test", "Wahr", "True");
                Config.SetProperty(Config.Scope.Machine, "Test", "Liste", new ObservableCollection<string> { "a", "b" });
                ProgrammEinstellungen.ScaleFactor = 1.15;
                ProgrammEinstellungen.DayCounterDate = new DateTime(2024, 2, 29);
                IList<Userdaten> rows = new List<Userdaten>();
                // Save fills the list passed by reference. Only the Database-scope entry Test/Wahr
                // appears, although Wahr was also set in the Machine scope.
                Config.Save(ref rows);
                Assert.Equal(new[] { "Test/Wahr=True" }, rows.Where(r => r.Gruppe == "Test").Select(r => r.Gruppe + "/" + r.Eintrag + "=" + r.Wert));
                Assert.True(Config.GetBoolProperty("Test", "Wahr", false));
                // Zahl was stored as an int, and this read with a long default returns the default
                // 7.
                Assert.Equal(7L, Config.GetProperty("Test", "Zahl", 7L));

                // The reads after loading reflect what the settings file holds.
                Config.Load(DalraNexStart.ConfigFile);
                Assert.Equal(42, Config.GetIntProperty("Test", "Zahl", 0));
                Assert.Equal("abc", Config.GetStringProperty("Test", "Text", ""));
                Assert.Equal(1.15, ProgrammEinstellungen.ScaleFactor);
                Assert.Equal(new DateTime(2024, 2, 29), ProgrammEinstellungen.DayCounterDate);
                Assert.Equal(new[] { "a", "b" }, Config.GetProperty<ObservableCollection<string>>("Test", "Liste", null));
                // Wahr reads false after loading, although it was set in both the Database and the
                // Machine scope.
                Assert.False(Config.GetBoolProperty("Test", "Wahr", false));

                // A value that cannot be written (a nested enum's type name is no XML name) keeps the file as saved.
                Config.SetProperty(Config.Scope.Machine, "Test", "Zahl", ProgrammEinstellungen.YesNoAsk.Ask);
                // Save must not let the write failure escape, since nothing around this call
                // catches exceptions. The reload still yields 42 and abc.
                Config.Save(ref rows);
                Config.Load(DalraNexStart.ConfigFile);
                Assert.Equal(42, Config.GetIntProperty("Test", "Zahl", 0));
                Assert.Equal("abc", Config.GetStringProperty("Test", "Text", ""));
            }
        }

        /// <summary>
        /// The file-event handler names Application.Current and cannot run under Mono, so its write and read steps
        /// over Userdaten are run here as it runs them.
        /// </summary>
        [Fact]
        public void DatabaseSettingsAreWrittenToAndReadFromUserdaten()
        {
            using (var data = new TestData())
            {
                ProgrammEinstellungen.MaxBackups = 9;
                VerlaufsEinstellungen.Instance.VerlaufLoeschen = VerlaufsEinstellungen.LoeschModus.NachZeit;
                Config.SetProperty(Config.Scope.Database, "Buchungsverwaltung", "RecalcBookings", true);
                // The first save writes RecalcBookings to Userdaten. Removing it and saving again
                // deletes its row, which the DoesNotContain assert below checks.
                RunConfigurationStep("DoSaveConfig");
                Config.RemoveProperty(Config.Scope.Database, "Buchungsverwaltung", "RecalcBookings");
                RunConfigurationStep("DoSaveConfig");

                data.Reopen();
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var repository = uow.GetRepository<Userdaten>();
                // Adds a second MaxBackups row next to the 9 saved earlier. After
                // CheckForDoubletten only the 7 is left, and loading sets MaxBackups to 7.
                repository.Add(new Userdaten { Gruppe = "Security", Eintrag = "MaxBackups", Wert = "7" });
                uow.Save();
                // The array holds the row list, the repository and the unit of work in the order
                // the private method takes them. The list that gets loaded afterwards is read back
                // from args[0].
                var args = new object[] { repository.GetAll().ToList(), repository, uow };
                RunConfigurationStep("CheckForDoubletten", args);
                Config.Instance.LoadFromDB((List<Userdaten>)args[0]);

                Assert.Equal(new[] { "7" }, repository.Where(r => r.Eintrag == "MaxBackups").Select(r => r.Wert));
                Assert.DoesNotContain(repository, r => r.Eintrag == "RecalcBookings");
                Assert.Equal(7, ProgrammEinstellungen.MaxBackups);
                Assert.Equal(VerlaufsEinstellungen.LoeschModus.NachZeit, VerlaufsEinstellungen.Instance.VerlaufLoeschen);
                // Removes the settings' database entries so later tests start without them.
                UserConfig.Instance.DeleteDBItems();
            }
        }

        [Fact]
        public void RecentFilesKeepTheOrderOfOpening()
        {
            using (var data = new TestData())
            {
                // Both paths use backslashes so they match the form the recent-file list holds.
                string a = data.DataFile.Replace('/', '\\'), b = Path.Combine(data.Folder, "Haus_halt.xml").Replace('/', '\\');
                DalraNexStart.Open(b);
                data.Reopen();
                // Opening b, reopening the test's own file a and then opening b again leaves the
                // list ending a, b, with b as the last file.
                DalraNexStart.Open(b);
                var mru = MRUList.Instance;
                Assert.Equal(new[] { a, b }, mru.Files.Skip(mru.Files.Count - 2));
                Assert.Equal(b, mru.LastFile);
                // MruFiles holds the other files in double-underscore form and leaves out the
                // current file b.
                Assert.Equal(MRUList.AddDoubleUnderscore(a), mru.MruFiles.Last());
                Assert.DoesNotContain(MRUList.AddDoubleUnderscore(b), mru.MruFiles);

                // Reloading the files list from the application data folder restores the same
                // state.
                mru.Load(Path.Combine(SpecialFolders.GetLocalApplicationDataDirectory(false), "AppConfig.Files.xml"));
                Assert.Equal(b, mru.LastFile);
                Assert.Equal(MRUList.AddDoubleUnderscore(a), mru.MruFiles.Last());
                // Removing the last file makes a the last file.
                mru.Remove(b);
                Assert.Equal(a, mru.LastFile);
            }
        }

        [Fact]
        public void FoldersFollowTheOpenDataFileTheProductYearAndTheDocumentsPlaceholder()
        {
            using (var data = new TestData())
            {
                // A path starting with .\ is resolved against the folder of the open data file.
                Assert.Equal(data.Folder + "\\Belege\\x.pdf", SpecialFolders.GetAbsolutePath(".\\Belege\\x.pdf"));
                Assert.Equal(Path.Combine(data.Folder, "Daten.Dokumente"), SpecialFolders.GetDocumentDirectoryForDatabase(false));
            }
            // Without a year the folder name carries 2022. Passing 2019 replaces that year, while
            // passing 2012 appends it after 2022.
            Assert.EndsWith("Rendazo Data Service GmbH\\DalraNex 2022", SpecialFolders.GetLocalApplicationDataDirectory(false));
            Assert.EndsWith("Rendazo Data Service GmbH\\DalraNex 2019", SpecialFolders.GetLocalApplicationDataDirectory(2019, false));
            Assert.EndsWith("Rendazo Data Service GmbH\\DalraNex 2022 2012", SpecialFolders.GetLocalApplicationDataDirectory(2012, false));
            var documents = SpecialFolders.GetPersonalDirectory(false);
            Assert.Equal(Path.Combine(documents, "DalraNex"), SpecialFolders.GetDefaultDatabaseDirectory(false));
            // The Eigene Dateien placeholder and the personal directory are swapped in either
            // direction.
            Assert.Equal(documents + "\\a.db", SpecialFolders.ReplaceSpecialFolders("Eigene Dateien\\a.db"));
            Assert.Equal("Eigene Dateien\\a.db", SpecialFolders.ReplaceSpecialFolders(documents + "\\a.db", SpecialFolders.ReplaceDirection.AbsoluteToRelative));
        }

        [Fact]
        public void ProgramSettingsAreCopiedToAndFromAViewModel()
        {
            using (new TestData())
            {
                var changed = new List<string>();
                ProgrammEinstellungen.Instance.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                var backup = new DateTime(2025, 3, 1, 10, 30, 0);
                // FromViewModel copies the values into the settings, and LoggingLog set to true
                // raises the log level to Debug.
                Assert.True(ProgrammEinstellungen.FromViewModel(new EinstellungenViewModel
                {
                    AnzahlZuletztGeoeffnet = 8,
                    AutoBelegDruck = ProgrammEinstellungen.YesNoAsk.Ask,
                    LastTimedOrOnOpenBackup = backup,
                    AuswertungsdatumVerwenden = true,
                    LoggingLog = true
                }));
                Assert.Equal(RendazoLogLevel.Debug, DefaultLogging.LogLevel);

                var viewModel = new EinstellungenViewModel();
                Assert.True(ProgrammEinstellungen.ToViewModel(viewModel));
                Assert.Equal(8, viewModel.AnzahlZuletztGeoeffnet);
                Assert.Equal(ProgrammEinstellungen.YesNoAsk.Ask, viewModel.AutoBelegDruck);
                Assert.Equal(backup, viewModel.LastTimedOrOnOpenBackup);
                // AuswertungsdatumVerwenden comes back false although true was passed in, and its
                // change is reported through PropertyChanged.
                Assert.False(viewModel.AuswertungsdatumVerwenden);
                Assert.Contains("AuswertungsdatumVerwenden", changed);
                // Switching LoggingLog off drops the log level to Fehler.
                ProgrammEinstellungen.LoggingLog = false;
                Assert.Equal(RendazoLogLevel.Fehler, DefaultLogging.LogLevel);
                UserConfig.Instance.DeleteDBItems();
            }
        }

        /// <summary>
        /// Calls a private static method of Configuration by name. A wrong name makes GetMethod
        /// return null, so Invoke fails, and exceptions thrown inside the method arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static void RunConfigurationStep(string name, params object[] args)
        {
            typeof(Configuration).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// Holds the properties the test passes to FromViewModel and reads back after ToViewModel.
        /// </summary>
        public class EinstellungenViewModel
        {
            public int AnzahlZuletztGeoeffnet { get; set; }

            public ProgrammEinstellungen.YesNoAsk AutoBelegDruck { get; set; }

            public DateTime LastTimedOrOnOpenBackup { get; set; }

            public bool AuswertungsdatumVerwenden { get; set; }

            public bool LoggingLog { get; set; }
        }
    }
}
