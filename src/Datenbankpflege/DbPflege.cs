/*
 * Runs a database maintenance pass made of selectable steps. Start refuses to run while the
 * application's default unit of work holds unsaved changes. Otherwise it builds a DbPflege whose
 * constructor creates one shared DbPflegeArgs and then, from the PflegeTyp flags and the license
 * features, the ordered list of steps. Run executes the steps in list order against the args' own
 * unit of work, saving after each successful step and discarding pending edits after a failed or
 * throwing one, while it drives a progress display. Disposing the instance disposes the args and,
 * through them, that unit of work.
 */
#region using...

using Rendazo.DalraNex.Services.Hinweise;
using System;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Interfaces;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;


#endregion

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflege : IDisposable
    {
        #region private members...

        /// <summary>
        /// Steps in execution order, built once by InitItems and cleared only on disposal.
        /// </summary>
        private readonly List<IDbPflegeItem> _items;
        private readonly DbPflegeArgs _args;
        /// <summary>
        /// Title passed to InitProgress for the progress display.
        /// </summary>
        private const string Titel = "Datenbankpflege läuft";

        #endregion

        #region public methods...

        public static bool IstDatenbankpflegeErlaubt()
        {
            return true;
        }

        /// <summary>
        /// Returns false without running any step when maintenance is not allowed or unsaved
        /// changes exist; otherwise it returns the result of Run.
        /// </summary>
        public static bool Start(bool silent, PflegeTyp typen)
        {
            if (!IstDatenbankpflegeErlaubt())
            {
                return false;
            }

            // Prüfung, ob überhaupt noch Änderungen gespeichert werden müssen
            if (DataProviderContainer.DefaultUnitOfWork.Changed())
            {
                // The user is told about the pending changes; they are neither saved nor discarded
                // here.
                HinweisProvider.Show(HinweisKonstanten.HDatenGeaendert);
                return false;
            }

            bool result;

            DbPflege dbPflege = null;
            try
            {
                dbPflege = new DbPflege(silent, typen);
                result = dbPflege.Run();
                // Setting the reference to null after the explicit Dispose keeps the finally block
                // from disposing a second time. If the constructor or Run throws, the finally
                // block disposes instead and the exception propagates, so the focus call below is
                // skipped.
                dbPflege.Dispose();
                dbPflege = null;
            }
            finally
            {
                dbPflege?.Dispose();
            }
            // Gives focus back to the main window once the progress display is over.
            System.Windows.Application.Current.MainWindow.Focus();
            return result;
        }

        #endregion

        #region constructor...

        private DbPflege(bool silent, PflegeTyp typen)
        {
            // _args must exist before InitItems runs, because every step is constructed with it.
            // The unit of work comes from GetUnitOfWork and is separate from the default one
            // checked in Start.
            _args = new DbPflegeArgs(silent, GetUnitOfWork());
            _items = InitItems(typen);
        }

        #endregion

        #region private methods...

        /// <summary>
        /// The order of the checks below, not the bit values, sets the execution order: Backup
        /// first and BackupDone last. Kategorie, Splitts, Dokumente and Umbuchungen are added only
        /// if the license allows the matching feature. Kategorie adds one parent-category step plus
        /// one DbPflegeKategorie for each enabled tree item whose Baum is not null.
        /// </summary>
        private List<IDbPflegeItem> InitItems(PflegeTyp typen)
        {
            List<IDbPflegeItem> items = new List<IDbPflegeItem>();

            if ((typen & PflegeTyp.Backup) != 0)
            {
                items.Add(new DbPflegeBackup(_args));
            }

            if ((typen & PflegeTyp.Einleitung) != 0)
            {
                items.Add(new DbPflegeEinleitung(_args));
            }

            if ((typen & PflegeTyp.Empfaenger) != 0)
            {
                items.Add(new DbPflegeEmpfaenger(_args));
            }

            if ((typen & PflegeTyp.Kategorie) != 0 && LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Reports))
            {
                items.Add(new DbPflegeParentKategorie(_args));

                // If Resolve gives null, only the parent-category step is added.
                var baumManager = DataProviderContainer.Resolve<IBaumManager>();

                if (baumManager != null)
                {
                    foreach (IBaumItem item in baumManager.Items)
                    {
                        if (item.Baum != null && item.Enabled)
                        {
                            items.Add(new DbPflegeKategorie(_args, item.Baum));
                        }
                    }
                }
            }

            if ((typen & PflegeTyp.Splitts) != 0 && LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.SplittBuchungen))
            {
                items.Add(new DbPflegeSplitts(_args));
            }

            if ((typen & PflegeTyp.Konten) != 0)
            {
                items.Add(new DbPflegeKonten(_args));
            }

            if ((typen & PflegeTyp.Regeln) != 0)
            {
                items.Add(new DbPflegeRegeln(_args));
            }

            if ((typen & PflegeTyp.Dokumente) != 0 && LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.Export))
            {
                items.Add(new DbPflegeDokumente(_args));
            }

            if ((typen & PflegeTyp.Umbuchungen) != 0 && LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.UmbuchungsVorlagen))
            {
                items.Add(new DbPflegeUmbuchungen(_args));
            }

            if ((typen & PflegeTyp.Leichen) != 0)
            {
                items.Add(new DbPflegeLeichen(_args));
            }

            if ((typen & PflegeTyp.Depotbuchungen) != 0)
            {
                items.Add(new DbPflegeDepotBuchungen(_args));
            }

            if ((typen & PflegeTyp.Caches) != 0)
            {
                items.Add(new DbPflegeCache(_args));
            }

            if ((typen & PflegeTyp.BackupDone) != 0)
            {
                items.Add(new DbPflegeBackupDone(_args));
            }

            return items;
        }

        private IUnitOfWork GetUnitOfWork()
        {
            return DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Datenbankpflege", NotificationMethod.WPF);
        }

        /// <summary>
        /// Returns false for an empty list, and also when any step returned false or threw. The
        /// remaining steps still run after a failure.
        /// </summary>
        private bool Run()
        {
            if (!_items.Any())
            {
                return false;
            }

            // Counts one progress unit for each declared step plus one per item for the
            // StepProgress call that follows it. For example, three items with Steps 2, 0 and 5
            // give 7 + 3 = 10.
            int stepsCount = _items.Sum(i => i.Steps) + _items.Count;
            _args.Utils.InitProgress(Titel, stepsCount);

            bool result = true;
            foreach (IDbPflegeItem item in _items)
            {
                try
                {
                    _args.Utils.SetProgressMessage(item.Name);
                    if (item.Execute())
                    {
                        _args.ExecuteOk++;
                        // Each successful step's changes are saved before the next step runs.
                        if (_args.Data.Changed())
                        {
                            _args.Data.Save();
                        }
                    }
                    else
                    {
                        _args.ExecuteNOk++;
                        result = false;
                        // The failed step's pending edits are discarded so they are not saved
                        // together with the next successful step.
                        _args.Data.CancelEdit();
                    }
                }
                catch (Exception ex)
                {
                    // A step's exception is logged and counted, not rethrown, so the pass
                    // continues with the next item.
                    DefaultLogging.Log(ex);
                    _args.ExecuteExcept++;
                    _args.Data.CancelEdit();
                    result = false;
                }
                _args.Utils.StepProgress();
            }

            // ResetUserDaten and EndProgress run after the loop whatever the step results were.
            _args.Utils.ResetUserDaten();
            _args.Utils.EndProgress();

            // In silent mode the summary built from LogMessage appears neither in the status bar
            // nor as a hint.
            if (!_args.Silent)
            {
                StatusbarProvider.ShowMessage(Rendazo.UI.Controls.HistoryMessageType.Information, null, "Datenbankpflege abgeschlossen", _args.Utils.LogMessage);

                HinweisProvider.Show(
                    HinweisKonstanten.HHinweisMeldung,
                    "Datenbankpflege abgeschlossen." + Environment.NewLine + _args.Utils.LogMessage
                );
            }
            return result;
        }

        #endregion

        #region dispose members...

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does any work; this class defines no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _args.Dispose();
                _items.Clear();
            }
        }

        #endregion

        #region PflegeTyp
        [Flags]
        public enum PflegeTyp
        {
            Empfaenger = 0x0001,
            Kategorie = 0x0002,
            Backup = 0x0004, // das Backup zu Beginn der Datenbankpflege
            Einleitung = 0x0008,
            Konten = 0x0010,
            Leichen = 0x0020,
            Regeln = 0x0040,
            FREI = 0x0080,
            Splitts = 0x0100,
            Dokumente = 0x0200,
            Caches = 0x0400,
            Umbuchungen = 0x0800,
            BackupDone = 0x1000, // das Backup nach der Datenbankpflege, da sonst die Datenbank inkonsistent gesichert wird
            Depotbuchungen = 0x2000,
            /// <summary>
            /// Alle sets all 16 low bits. AlleOhneCache is Alle with the Caches bit 0x0400 cleared:
            /// 0xFFFF minus 0x0400 gives 0xFBFF.
            /// </summary>
            Alle = 0xFFFF,
            AlleOhneCache = 0xFBFF
        }
        #endregion
    }
}
