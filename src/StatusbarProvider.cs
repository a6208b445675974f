/*
 * Keeps a database-backed history of program messages for the status bar and exposes it as a
 * bindable, date-sorted list plus per-type counts. A single instance follows the file lifecycle.
 * An AfterOpen file event opens a unit of work and the shared message repository, prunes old
 * entries and loads the list. BeforeClose or Dispose releases them again. Static ShowMessage and
 * ShowUpdateMessage overloads switch to the WPF dispatcher thread when needed, build a message,
 * store it through the instance's unit of work and hand it to the status bar commands. The
 * repository, the instance and the lock are static and shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.FileAccess;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.UI.Controls;
using Rendazo.UI.Controls.Commands;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.BaseClasses;
using Rendazo.Utils.Interfaces;
using Unity;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Klasse zur Verwaltung der Meldungen in der Statusleiste.
    /// Erfordert DalraNexFile und endet, wenn kein DalraNexFile mehr offen ist.
    /// </summary>
    public class StatusbarProvider : NotifyPropertyChanged, IDisposable
    {
        #region private member

        /// <summary>
        /// Unit of work of the currently open file; set in OpenDb and disposed and cleared in
        /// CloseDb. While it is null, CreateMeldung builds messages that belong to no unit of work.
        /// </summary>
        private IUnitOfWork _unitOfWork;
        /// <summary>
        /// Serializes SaveProgrammMeldung against CloseDb (from BeforeClose and from Dispose), so a
        /// message is not added while the repository is being torn down.
        /// </summary>
        private static readonly object PadLock = new object();
        /// <summary>
        /// Incremented on every read of UniqueUnitOfWorkName, so each open gets a fresh name: the
        /// first open uses "StatusbarProvider_1", the second "StatusbarProvider_2".
        /// </summary>
        private static int _counter=0;
        #endregion

        /// <summary>
        /// Name der neuen einmaligen Unit of Work
        /// </summary>
        private static string UniqueUnitOfWorkName => 
            string.Format(CultureInfo.InvariantCulture, "StatusbarProvider_{0}", ++_counter);

        /// <summary>
        /// KontoId, die intern verwendet wird, für die AdapterinformationBased-Meldung (Aktiv/Dormant/Ausgelaufen)
        /// </summary>
        public const int KontoIdKtAktivMeldung = -101;

        /// <summary>
        /// Liste der Meldungen
        /// </summary>
        public ObservableCollection<ProgrammMeldung> Meldungen
        {
            get { return _meldungen; }
            // The whole collection is replaced rather than edited, and PropertyChanged lets
            // bindings switch to the new instance; UpdateMeldungenIntern relies on this.
            private set
            {
                _meldungen = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ein Repository wird zur Zeit verschiedenen Threads zur Verfügung gestellt, bzw. von verschiedenen Threads gesetzt (Add,...).
        /// </summary>
        private static IEntityRepository<ProgrammMeldung> MeldungenRepository { get; set; }

        private ObservableCollection<ProgrammMeldung> _meldungen;
        /// <summary>
        /// The one provider, set by CreateStatusbarProvider and cleared by Dispose; the static
        /// methods reach the unit of work, the file state and the counters through it.
        /// </summary>
        private static StatusbarProvider _instance;
        /// <summary>
        /// Its IsOpen is checked before every store and every rebuild of the list.
        /// </summary>
        private readonly IFileAccess _fileAccess;

        /// <summary>
        /// Erstellt den Provider.
        /// Über den Service Locator wird der FileAccess-Service angefordert
        /// </summary>
        public static StatusbarProvider CreateStatusbarProvider(IUnityContainer container)
        {
            // Singleton: until it is disposed, later calls ignore their container and return the
            // first instance, whose file event subscription stays in place.
            return _instance ?? (_instance = new StatusbarProvider(container));
        }

        /// <summary>
        /// Provider-Konstruktor
        /// </summary>
        private StatusbarProvider(IUnityContainer container)
        {
            // Starts with an empty collection so bindings have a list before any file is opened.
            Meldungen = new ObservableCollection<ProgrammMeldung>();
            _fileAccess = container.Resolve<IFileAccess>();
            // If the container yields no IFileAccess, no file events arrive and the provider never
            // opens a database.
            if (_fileAccess != null)
            {
                _fileAccess.FileEvent += OnFileAccessFileEvent;
            }
        }

        /// <summary>
        /// Eventhandler für FileAccess
        /// </summary>
        private void OnFileAccessFileEvent(object sender, FileEventArgs fileEventArgs)
        {
            // Only AfterOpen and BeforeClose are handled; every other reason is ignored.
            switch (fileEventArgs.Reason)
            {
                case FileEventReason.AfterOpen:
                    DefaultLogging.Log(Rendazo.Utils.Interfaces.RendazoLoggingCategory.TraceData,@"StatusbarProvider Open entered");
                    OpenDb();
                    DefaultLogging.Log(Rendazo.Utils.Interfaces.RendazoLoggingCategory.TraceData, @"StatusbarProvider Open leave");
                    break;
                case FileEventReason.BeforeClose:
                    // Closing runs under PadLock so a concurrent SaveProgrammMeldung cannot use
                    // the repository while it is detached and its unit of work disposed.
                    lock (PadLock)
                    {
                        CloseDb();
                    }
                    break;
            }
        }

        /// <summary>
        /// Öffnet die Datenbank für den Provider
        /// </summary>
        private void OpenDb()
        {
            // Clears whatever the status bar still shows, so the display starts fresh for this
            // file.
            StatusbarCommands.ClearMessagesCommand.Execute(null);

            // UOW erstellen
            _unitOfWork = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork(UniqueUnitOfWorkName, NotificationMethod.PollingLevelLow);

            // Repository für Meldungen bereitstellen
            MeldungenRepository = _unitOfWork.GetRepository<ProgrammMeldung>();
            
            //NurHeuteAnzeigen aus den Einstellungen laden
            _nurHeuteAnzeigen = VerlaufsEinstellungen.Instance.NurHeuteAnzeigen;
            // The backing field is written directly, skipping the NurHeuteAnzeigen setter, so the
            // list is not rebuilt here but only once below, after old messages are pruned; only
            // the change notification is raised for bindings.
            OnPropertyChanged("NurHeuteAnzeigen");

            // Alte Nachrichten löschen. Dabei wird die UOW gespeichert.
            if (DeleteOldMessages())
            {
                // DeleteOldMessages already saves when the unit of work reports changes; this
                // further Save runs only when it deleted something, and a failure is logged
                // without stopping the open.
                try
                {
                    _unitOfWork.Save();
                }
                catch(Exception e1)
                {
                    DefaultLogging.Log(e1);
                }
            }

            // Liste der Meldungen einmalig aktualisieren
            UpdateMeldungenIntern();

            // Events registrieren
            MeldungenRepository.ObjectSetChanged += OnProgrammMeldungenChanged;
            // Both handlers are attached only after the initial prune and load, so the saves done
            // by those steps do not reach OnProgrammMeldungenChanged.
            VerlaufsEinstellungen.Instance.PropertyChanged += OnVerlaufseinstellungenChanged;
        }

        /// <summary>
        /// Schließt die Datenbank für diesen Provider
        /// </summary>
        private void CloseDb()
        {
            //Events deregistrieren
            if (MeldungenRepository != null)
            {
                // The handler is detached before the reference is dropped, so it does not stay on
                // a repository whose unit of work is disposed next.
                MeldungenRepository.ObjectSetChanged -= OnProgrammMeldungenChanged;
                // A null repository is what DeleteOldMessages and DeleteMessagesForKonto check to
                // return early when no file is open.
                MeldungenRepository = null;
            }

            //UOW disposen
            _unitOfWork?.Dispose();
            _unitOfWork = null;

            // Stops following settings changes, matching the registration at the end of OpenDb.
            VerlaufsEinstellungen.Instance.PropertyChanged -= OnVerlaufseinstellungenChanged;
        }

        private void OnProgrammMeldungenChanged(object sender, ObjectSetChangedEventArgs e)
        {
            // Only additions trigger work: the history is pruned and the list and counts rebuilt;
            // other change types are ignored. The explicit saves in this class detach this handler
            // first.
            if(e.ObjectSetChangedType == ObjectSetChangedTypes.Added)
            {
                DeleteOldMessages();
                UpdateMeldungenIntern();
            }
        }

        /// <summary>
        /// Event-Handler: Die Status-Leiste soll nur die Meldungen von heute anzeigen
        /// </summary>
        private void OnVerlaufseinstellungenChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NurHeuteAnzeigen")
            {
                // Going through the property setter rebuilds the displayed list with the new
                // filter.
                NurHeuteAnzeigen = VerlaufsEinstellungen.Instance.NurHeuteAnzeigen;
            }

            // Changing the limit or the interval only prunes; this branch does not itself rebuild
            // the displayed list.
            if (e.PropertyName == "Tage" || e.PropertyName == "Intervall")
            {
                DeleteOldMessages();
            }
        }

        /// <summary>
        /// Aktualisiert die Liste der Meldungen
        /// </summary>
        private void UpdateMeldungenIntern()
        {
            // Without an open file nothing happens and Meldungen keeps its previous content.
            if (!_fileAccess.IsOpen) return;

            if (MeldungenRepository != null)
            {
                IEnumerable<ProgrammMeldung> angezeigteMeldungen;

                // With the filter on, only messages dated today remain and entries without Datum
                // are dropped. At 14:00, a message from 23:59 yesterday is filtered out and one
                // from 00:01 today is kept.
                if (NurHeuteAnzeigen == true)
                {
                    angezeigteMeldungen = MeldungenRepository.Where(m => m.Datum != null && m.Datum.Value.Date == DateTime.Today);
                }
                else
                {
                    angezeigteMeldungen = MeldungenRepository.GetAll();
                }

                // Sorted newest first; a single new collection replaces the old one, raising one
                // Meldungen change.
                Meldungen = new ObservableCollection<ProgrammMeldung>(from m in angezeigteMeldungen orderby m.Datum descending select m);

                UpdateCounts();
            }
        }

        /// <summary>
        /// Anzahl der Messages eines Typs aktualisieren
        /// </summary>
        private void UpdateCounts()
        {
            // Counted over the whole repository, not over the filtered list, so with
            // NurHeuteAnzeigen on, the counts include older messages. Klasse comes from
            // (int)HistoryMessageType in CreateMeldung.
            OkayCount = MeldungenRepository.Count(m => m.Klasse == (int)HistoryMessageType.Information);
            ErrorCount = MeldungenRepository.Count(m => m.Klasse == (int)HistoryMessageType.Error);
            WarningCount = MeldungenRepository.Count(m => m.Klasse == (int)HistoryMessageType.Warning);
            NotifyCount = MeldungenRepository.Count(m => m.Klasse == (int)HistoryMessageType.Notify);
            TipCount = MeldungenRepository.Count(m => m.Klasse == (int)HistoryMessageType.Tip);
        }

        /// <summary>
        /// Gibt eine Meldung im Zusammenhang mit einem Update aus
        /// </summary>
        public static void ShowUpdateMessage(UpdateMeldung updateMeldung)
        {
            // With an empty info, BackupVeraltet shows nothing because the parse fails. The four
            // available/downloaded cases then append a change-list link with an empty target.
            ShowUpdateMessage(updateMeldung, String.Empty);
        }

        /// <summary>
        /// Gibt eine Meldung im Zusammenhang mit einem Update aus
        /// </summary>
        public static void ShowUpdateMessage(UpdateMeldung updateMeldung, string info)
        {
            // Application.Current is null outside a WPF application; then, or when already on the
            // UI thread, the message is handled synchronously. Otherwise it is queued with
            // BeginInvoke and this method returns before the message is stored.
            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                ShowUpdateMessageInner(updateMeldung, info);
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => ShowUpdateMessageInner(updateMeldung, info)));
            }
        }

        /// <summary>
        /// Gibt eine Meldung im Zusammenhang mit einem Update aus (Im richtigen Contextthread)
        /// </summary>
        private static void ShowUpdateMessageInner(UpdateMeldung updateMeldung, string info)
        {

            // Any exception while building, storing or showing is logged and swallowed, so callers
            // never see a failure.
            try
            {
                ProgrammMeldung meldung;
                // Meldung erstellen
                switch (updateMeldung)
                {
                    // Most outcomes become Tip messages; only the failed installs, the restart
                    // cases and the bad signature use Error.
                    case UpdateMeldung.KoKeinServer:
                        meldung = CreateMeldung("Es konnte keine Verbindung zum Server hergestellt werden. Programmupdates können auch direkt von der Homepage geladen und anschließend installiert werden.", HistoryMessageType.Tip);
                        break;
                    case UpdateMeldung.KoKeinUpdateVorhanden:
                        meldung = CreateMeldung("Ihr Programm ist auf dem aktuellen Stand. Es ist kein neues Programmupdate verfügbar.", HistoryMessageType.Tip);
                        break;
                    case UpdateMeldung.LtUpdateVorhanden:
                        meldung = CreateMeldung("Es ist ein Banking-Update vorhanden.", HistoryMessageType.Tip);
                        // ShowDetails is set only for messages whose Details carry a link or
                        // advice; the Error cases fill Details without setting it.
                        meldung.ShowDetails = true;
                        // Links in Details use the bracketed form [a href="..."]text[/a] rather
                        // than angle brackets; the details overload of ShowMessage converts angle
                        // brackets into this form.
                        meldung.Details = @"Klicken Sie [a href=""BanUpdLaden""]hier[/a], um das Update im Hintergrund herunterzuladen. Sie können mit der Anwendung weiterarbeiten.";
                        break;
                    case UpdateMeldung.LtUpdateHeruntergeladen:
                        meldung = CreateMeldung("Es wurde ein Banking-Update heruntergeladen.", HistoryMessageType.Tip);
                        meldung.ShowDetails = true;
                        meldung.Details = "Das Update wird zur Laufzeit installiert. \nKlicken Sie [a href=\"BanUpdInstallieren\"]hier[/a], um das Update jetzt zu installieren.";
                        break;
                    case UpdateMeldung.LtUpdateInstalliert:
                        meldung = CreateMeldung("Das Banking-Update wurde erfolgreich installiert.", HistoryMessageType.Tip);
                        break;
                    case UpdateMeldung.KoUpdateVorhanden:
                        meldung = CreateMeldung("Es ist ein Programm-Update vorhanden.", HistoryMessageType.Tip);
                        meldung.ShowDetails = true;
                        meldung.Details = @"Klicken Sie [a href=""ProUpdLaden""]hier[/a], um das Update im Hintergrund herunterzuladen. Sie können mit der Anwendung weiterarbeiten.";
                        break;
                    case UpdateMeldung.KoUpdateHeruntergeladen:
                        meldung = CreateMeldung("Es wurde ein Programm-Update heruntergeladen.", HistoryMessageType.Tip);
                        meldung.ShowDetails = true;
                        meldung.Details = "Das Update wird beim nächsten Programmstart automatisch installiert. \nKlicken Sie [a href=\"ProUpdInstallieren\"]hier[/a], um das Update jetzt zu installieren.";
                        break;
                    case UpdateMeldung.LtKeinServer:
                        meldung = CreateMeldung("Für das Banking-Update konnte keine Verbindung zum Server hergestellt werden.", HistoryMessageType.Tip);
                        meldung.ShowDetails = true;
                        meldung.Details = "Überprüfen Sie Ihre Internetverbindung oder versuchen Sie es zu einem späteren Zeitpunkt erneut.";
                        break;
                    case UpdateMeldung.LtKeinUpdateVorhanden:
                        meldung = CreateMeldung("Ihr Programm ist auf dem aktuellen Stand. Es ist kein neues Banking-Update verfügbar.", HistoryMessageType.Tip);
                        break;

                    case UpdateMeldung.LtUpdateNichtInstalliert:
                        meldung = CreateMeldung("Onlinebankingkomponente: Installation des Updates fehlgeschlagen.", HistoryMessageType.Error);
                        meldung.Details = "Update wurde nicht korrekt installiert.";
                        break;

                    case UpdateMeldung.LtUpdateCanceled:
                        meldung = CreateMeldung("Onlinebankingkomponente: Installation des Updates fehlgeschlagen", HistoryMessageType.Error);
                        meldung.Details = "Installation des Updates abgebrochen.";
                        break;

                    // Both restart reasons produce the same error text and details.
                    case UpdateMeldung.LtUpdateSystemNeustart:
                    case UpdateMeldung.LtUpdateAppNeustart:
                        meldung = CreateMeldung("Onlinebankingkomponente: Installation des Updates fehlgeschlagen", HistoryMessageType.Error);
                        meldung.Details = "Neustart erforderlich.";
                        break;

                    case UpdateMeldung.UpdateSigniertFehler:
                        meldung = CreateMeldung("Überprüfung des Updates fehlgeschlagen", HistoryMessageType.Error);
                        meldung.Details = "Die Signatur des Updates war fehlerhaft. Der Download wurde verworfen.";
                        break;

                    case UpdateMeldung.BackupVeraltet:
                        double tage;
                        // info must parse as a number in the current culture, otherwise no message
                        // is created at all; for example "12" yields "... jetzt 12 Tage her".
                        if (!double.TryParse(info, out tage))
                            return;
                        meldung = CreateMeldung($"Bitte denken Sie daran regelmäßig eine Sicherung Ihrer Daten durchzuführen. Ihre letzte Sicherung ist jetzt {tage} Tage her. Nutzen Sie [a href=\"programmbefehl_BackupDialog\"]Datei->Datensicherung[/a] um ein vollständiges Backup Ihrer Daten und Dokumente zu erstellen", HistoryMessageType.Tip);
                        break;

                    case UpdateMeldung.BackupNichtVorhanden:
                        meldung = CreateMeldung("Bitte denken Sie daran regelmäßig eine Sicherung Ihrer Daten durchzuführen. Es gibt derzeit keine bekannte Sicherung Ihrer Daten. Nutzen Sie [a href=\"programmbefehl_BackupDialog\"]Datei->Datensicherung[/a] um ein vollständiges Backup Ihrer Daten und Dokumente zu erstellen", HistoryMessageType.Tip);
                        break;

                    // Every named value has its own case, so this is reached only for values
                    // outside the enum; nothing is stored or shown.
                    default:
                        return;
                }

                // Link anhängen, wenn Änderungen angezeigt werden sollen
                if (updateMeldung == UpdateMeldung.KoUpdateVorhanden ||
                    updateMeldung == UpdateMeldung.KoUpdateHeruntergeladen ||
                    updateMeldung == UpdateMeldung.LtUpdateVorhanden ||
                    updateMeldung == UpdateMeldung.LtUpdateHeruntergeladen)
                    meldung.Details += " Eine Liste der Änderungen können Sie [a href=\"" + info + "\"]hier[/a] nachlesen.";

                // Only update messages are marked Angezeigt before storing; the other Show paths
                // leave it at its default.
                meldung.Angezeigt = true;

                // Storing comes before display, so the message is still shown when no file is open
                // and it therefore is not stored.
                SaveProgrammMeldung(meldung);

                StatusbarCommands.ShowMessage.Execute(meldung);
            }               
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// Speichert eine Meldung und zeigt sie in der Statusleiste an
        /// </summary>
        public static void ShowMessage(HistoryMessageType messageType, int? kontoId, string header)
        {
            // Same dispatcher rule as ShowUpdateMessage: run inline without an application or on
            // the UI thread, otherwise queue.
            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                ShowMessageInner(messageType, kontoId, header);
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => ShowMessageInner(messageType, kontoId, header)));
            }
        }

        /// <summary>
        /// Speichert eine Meldung und zeigt sie in der Statusleiste an (Im richtigen Contextthread)
        /// </summary>
        private static void ShowMessageInner(HistoryMessageType messageType, int? kontoId, string header)
        {
            try
            {
                ProgrammMeldung programmMeldung = CreateMeldung(header, messageType, kontoId);

                SaveProgrammMeldung(programmMeldung);

                StatusbarCommands.ShowMessage.Execute(programmMeldung);
            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// Speichert eine Meldung und zeigt sie in der Statusleiste mit tooltip an
        /// </summary>
        public static void ShowMessage(HistoryMessageType messageType, int? kontoId, string header, string message)
        {
            // Animation is on by default.
            ShowMessage(messageType, kontoId, header, message, true);
        }

        /// <summary>
        /// Speichert eine Meldung und zeigt sie in der Statusleiste mit tooltip an
        /// </summary>
        public static void ShowMessage(HistoryMessageType messageType, int? kontoId, string header, string message, bool animate)
        {
            // This outer try catches what escapes the dispatch itself and also logs the header, so
            // the text of a lost message still reaches the log.
            try
            {
                var dispatcher = Application.Current?.Dispatcher;

                if (dispatcher == null || dispatcher.CheckAccess())
                {
                    ShowMessageInner(messageType, kontoId, header, message, animate);
                }
                else
                {
                    // A queued call returns before the message is stored; exceptions raised later
                    // on the UI thread are handled by the inner catch.
                    dispatcher.BeginInvoke(new Action(() => ShowMessageInner(messageType, kontoId, header, message, animate)));
                }

            }
            catch (Exception e1)
            {
                // wenn die versuchte Message nicht dargestellt wird, header und die exception loggen
                DefaultLogging.Log(RendazoLoggingCategory.Normal, header);
                DefaultLogging.Log(e1);
            }
        }

        /// <summary>
        /// Speichert eine Meldung und zeigt sie in der Statusleiste mit tooltip an (Im richtigen Contextthread)
        /// </summary>
        private static void ShowMessageInner(HistoryMessageType messageType, int? kontoId, string header, string message, bool animate)
        {
            try
            {
                ProgrammMeldung programmMeldung = CreateMeldung(header, messageType, kontoId);
                programmMeldung.Meldung = message;

                SaveProgrammMeldung(programmMeldung);

                // Unlike the other paths, the status bar command runs only while the main window
                // is visible; the message is stored first, so it still lands in the history.
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow != null && mainWindow.Visibility == Visibility.Visible)
                {
                    if (animate)
                    {
                        StatusbarCommands.ShowMessage.Execute(programmMeldung);
                    }
                    else
                    {
                        StatusbarCommands.ShowMessageWithoutAnimation.Execute(programmMeldung);
                    }

                }

            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
        }

        /// <summary>
        /// Speichert eine Details-Meldung und zeigt sie in der Statusleiste an
        /// </summary>
        public static void ShowMessage(HistoryMessageType messageType, int? kontoId, string header, string message, string details)
        {
            // Animation is on by default.
            ShowMessage(messageType, kontoId, header, message, details, true);
        }

        /// <summary>
        /// Speichert eine Details-Meldung und zeigt sie in der Statusleiste an
        /// </summary>
        public static void ShowMessage(HistoryMessageType messageType, int? kontoId, string header, string message, string details, bool animate)
        {
            try
            {
                var dispatcher = Application.Current?.Dispatcher;

                if (dispatcher == null || dispatcher.CheckAccess())
                {
                    ShowMessageInner(messageType, kontoId, header, message, details, animate);
                }
                else
                {
                    dispatcher.BeginInvoke(new Action(() => ShowMessageInner(messageType, kontoId, header, message, details, animate)));
                }
            }
            catch (Exception e1)
            {
                // wenn die versuchte Message nicht dargestellt wird, header und die exception loggen
                DefaultLogging.Log(RendazoLoggingCategory.Normal, header);
                DefaultLogging.Log(e1);
            }
        }

        /// <summary>
        /// Speichert eine Details-Meldung und zeigt sie in der Statusleiste an (Im richtigen Contextthread)
        /// </summary>
        private static void ShowMessageInner(HistoryMessageType messageType, int? kontoId, string header, string message, string details, bool animate)
        {
            try
            {
                ProgrammMeldung programmMeldung = CreateMeldung(header, messageType, kontoId);

                programmMeldung.Meldung = message;

                // Angle brackets become square brackets, so <a href="x">hier</a> turns into [a
                // href="x"]hier[/a]. Null or empty details leave Details unset.
                if (!String.IsNullOrEmpty(details))
                    programmMeldung.Details = details.Replace('<', '[').Replace('>', ']');
                
                SaveProgrammMeldung(programmMeldung);

                // This overload shows the message without checking whether the main window is
                // visible.
                if (animate)
                {
                    StatusbarCommands.ShowMessage.Execute(programmMeldung);
                }
                else
                {
                    StatusbarCommands.ShowMessageWithoutAnimation.Execute(programmMeldung);
                }
            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
            }
        }



        /// <summary>
        /// Speichert die ProgrammMeldung in die Datenbank. Der Provider muss initial durch die CreateProvider gestartet worden sein. Dies ist von dem Datenbankzustand nicht abhängig.
        /// </summary>
        private static void SaveProgrammMeldung(ProgrammMeldung meldung)
        {
            // If CreateStatusbarProvider has not run, the message is logged as not initialized and
            // dropped.
            if (_instance == null)
            {
                DefaultLogging.LogExceptionMessage("StatusBarProvider nicht initialisiert !");
                return;
            }

            lock (PadLock)
            {
                // With no file open, the message is neither stored nor counted, though callers
                // still display it.
                if (_instance._fileAccess.IsOpen)
                {
                    //Meldung hinzufügen
                    MeldungenRepository.Add(meldung);

                    //alte Meldungen löschen
                    DeleteOldMessages();

                    // Anzahl der Messages je Typ aktualisieren
                    _instance.UpdateCounts();

                    //speichern
                    try
                    {
                        // Schleife verhindern
                        MeldungenRepository.ObjectSetChanged -= _instance.OnProgrammMeldungenChanged;
                        // UpdateCounts ran before this Save, so the counters already include the
                        // new message even if the save fails and is only logged.
                        _instance._unitOfWork.Save();
                    }
                    catch(Exception ex)
                    {
                        DefaultLogging.Log(ex);
                    }
                        finally
                    {
                        // Re-attaching in finally restores the handler whether or not the save
                        // threw.
                        MeldungenRepository.ObjectSetChanged += _instance.OnProgrammMeldungenChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Entfernt alle Meldungen eines Kontos. Wird beim Löschen des Kontos aufgerufen
        /// </summary>
        public static void DeleteMessagesForKonto(int kontoId)
        {
            try
            {
                // With no file open the repository is null and nothing is deleted.
                if (MeldungenRepository == null)
                    return;
                // ToList takes a snapshot first, so the repository is not changed while it is
                // being enumerated.
                foreach (var meldung in MeldungenRepository.Where(m => m.KontoID == kontoId).ToList())
                {
                    MeldungenRepository.Delete(meldung);
                }

                try
                {
                    // Schleife verhindern
                    MeldungenRepository.ObjectSetChanged -= _instance.OnProgrammMeldungenChanged;
                    _instance._unitOfWork.Save();

                    // The list is rebuilt directly because the handler is detached during this
                    // save, and it reacts only to additions anyway.
                    _instance.UpdateMeldungenIntern();
                }
                catch (Exception e)
                {
                    DefaultLogging.Log(e);
                }
                finally
                {
                    MeldungenRepository.ObjectSetChanged += _instance.OnProgrammMeldungenChanged;
                }
            }
            catch (Exception e1)
            {
                DefaultLogging.Log(e1);
            }
        }

        /// <summary>
        /// Erstellt eine Meldung
        /// </summary>
        private static ProgrammMeldung CreateMeldung(string header, HistoryMessageType messageType, int? kontoId = null)
        {
            ProgrammMeldung programmMeldung;
            // With an open unit of work the object is created inside it. Otherwise a plain object
            // results, which SaveProgrammMeldung will not store because no file is open.
            if (_instance._unitOfWork != null)
            {
                programmMeldung = _instance._unitOfWork.CreateObject<ProgrammMeldung>();
            }
            else
            {
                programmMeldung = new ProgrammMeldung();
            }

            programmMeldung.Header = header;
            programmMeldung.Klasse = (int)messageType;
            // Local time; the today filter compares Datum.Date with DateTime.Today, and the list
            // is ordered by this value.
            programmMeldung.Datum = DateTime.Now;
            programmMeldung.Gelesen = false;

            // Without an account id, KontoID is left untouched.
            if (kontoId != null)
            {
                programmMeldung.KontoID = kontoId;
            }
            return programmMeldung;
        }

        /// <summary>
        /// 
        /// Alte Programm-Meldungen löschen.
        /// 
        /// Wird beim öffnen und bei jeder neuen Meldung in SaveProgrammMeldung aufgerufen.
        /// 
        /// </summary>
        private static bool DeleteOldMessages()
        {
            // Any failure is logged and reported as false, so callers treat it as nothing deleted.
            try
            {
                if (MeldungenRepository == null)
                    return false;

                IEnumerable<ProgrammMeldung> programmMeldungs = null;

                // NachZeit deletes by age using the configured interval; any other mode limits the
                // number of stored messages to Tage.
                if (VerlaufsEinstellungen.Instance.VerlaufLoeschen == VerlaufsEinstellungen.LoeschModus.NachZeit)
                {
                    // The interval is looked up by its Bezeichnung matching the setting; if none
                    // matches, nothing is deleted in this mode.
                    VerlaufIntervall intervall = new VerlaufsIntervalle().FirstOrDefault(i => i.Bezeichnung == VerlaufsEinstellungen.Instance.Intervall);
                    if (intervall != null)
                    {
                        // Everything dated before the interval's Von is removed; messages without
                        // Datum fail the comparison and stay.
                        programmMeldungs = MeldungenRepository.Where(m => m.Datum < intervall.Von).ToList();
                    }
                }
                else if (MeldungenRepository.Count() > VerlaufsEinstellungen.Instance.Tage)
                {
                    // Tage serves as a message count here: with Tage 100 and 130 stored messages,
                    // count is 30, and the 30 oldest by Datum are deleted, leaving 100.
                    int count = (MeldungenRepository.Count() - VerlaufsEinstellungen.Instance.Tage);
                    programmMeldungs = MeldungenRepository.GetAll().OrderBy(m => m.Datum).Take(count).ToList();
                }

                if (programmMeldungs != null && programmMeldungs.Any())
                {
                    foreach (var prm in programmMeldungs)
                    {
                        MeldungenRepository.Delete(prm);
                    }

                    // Saves right away when the unit of work reports changes, so the deletions are
                    // persisted even if the caller saves nothing more.
                    if (_instance._unitOfWork.Changed())
                    {
                        _instance._unitOfWork.Save();
                    }

                    // true means at least one message was deleted; OpenDb uses it to decide on a
                    // further Save.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                DefaultLogging.Log(e);
                return false;
            }
        }

        /// <summary>
        /// Event-Handler: Meldungen wurden aus dem Verlauf entfernt
        /// </summary>
        public void OnMessageRemoved(EventArgs args, object parameter)
        {
            try
            {
                // Only MessageHistoryEventArgs are handled; any other argument type is ignored.
                if (!(args is MessageHistoryEventArgs eventArgs))
                    return;

                // A single Message and a list of Messages may both be given; every ProgrammMeldung
                // among them is deleted and other message types are skipped.
                if (eventArgs.Message != null)
                {
                    if (eventArgs.Message is ProgrammMeldung message)
                    {
                        MeldungenRepository.Delete(message);
                    }
                }
                if (eventArgs.Messages != null)
                {
                    foreach (var m in eventArgs.Messages)
                    {
                        if (m is ProgrammMeldung programmMeldung)
                        {
                            MeldungenRepository.Delete(programmMeldung);
                        }
                    }
                }

                try
                {
                    // Schleife verhindern
                    MeldungenRepository.ObjectSetChanged -= OnProgrammMeldungenChanged;
                    _instance._unitOfWork.Save();
                }
                catch (Exception e)
                {
                    DefaultLogging.Log(e);
                }
                finally
                {
                    MeldungenRepository.ObjectSetChanged += OnProgrammMeldungenChanged;
                }

                // Only the counters are refreshed; Meldungen itself is not rebuilt here.
                UpdateCounts();
            }
            catch (Exception e1)
            {
                DefaultLogging.Log(e1);
            }

        }

        /// <summary>
        /// Event-Handler: Meldungen wurden als gelesen markiert
        /// </summary>
        public void OnMarkAsRead(EventArgs args, object parameter)
        {
            try
            {
                if (!(args is MessageHistoryEventArgs eventArgs))
                    return;

                // Every entry is marked read through IMessageHistoryObject, and the save below
                // persists the change.
                foreach (IMessageHistoryObject message in eventArgs.Messages)
                {
                    message.IsRead = true;
                }

                try
                {
                    // Schleife verhindern
                    MeldungenRepository.ObjectSetChanged -= OnProgrammMeldungenChanged;
                    _instance._unitOfWork.Save();
                }
                catch (Exception e)
                {
                    DefaultLogging.Log(e);
                }
                finally
                {
                    MeldungenRepository.ObjectSetChanged += OnProgrammMeldungenChanged;
                }
            }
            catch (Exception e1)
            {
                DefaultLogging.Log(e1);
            }

        }

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs once; later calls find _disposedValue set and do nothing.
            if (!_disposedValue)
            {
                // From the finalizer (disposing false) nothing is released; only the flag is set.
                if (disposing)
                {
                    // Leaves the file events and closes as BeforeClose does, so a disposed provider
                    // keeps no handler on a released unit of work; the next CreateStatusbarProvider
                    // makes a new one.
                    if (_fileAccess != null)
                    {
                        _fileAccess.FileEvent -= OnFileAccessFileEvent;
                    }
                    // Takes the same lock as the BeforeClose path, so a message being saved
                    // finishes first.
                    lock (PadLock)
                    {
                        CloseDb();
                    }
                    if (_instance == this)
                    {
                        _instance = null;
                    }
                }

                _disposedValue = true;
            }
        }

     
        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~StatusbarProvider()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in der Methode "Dispose(bool disposing)" weiter oben ein.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Set by the first Dispose so repeated calls do nothing.
        /// </summary>
        private bool _disposedValue;
        #endregion

        #region Properties
        
        private bool _nurHeuteAnzeigen;

        /// <summary>
        /// Every assignment raises the change and rebuilds the list, even when the value is
        /// unchanged; OpenDb writes the backing field to avoid that.
        /// </summary>
        public bool NurHeuteAnzeigen
        {
            get { return _nurHeuteAnzeigen; }
            set 
            {
                _nurHeuteAnzeigen = value;
                OnPropertyChanged();
                UpdateMeldungenIntern();
            }
        }

        private int _okayCount;

        /// <summary>
        /// Anzahl der OK-Messages
        /// </summary>
        public int OkayCount
        {
            get { return _okayCount; }
            set
            {
                // PropertyChanged is raised only on a real change, so UpdateCounts can assign all
                // five counters each time without extra notifications.
                if (value != _okayCount)
                {
                    _okayCount = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _errorCount;

        /// <summary>
        /// Anzahl der Error-Messages
        /// </summary>
        public int ErrorCount
        {
            get { return _errorCount; }
            set
            {
                if (value != _errorCount)
                {
                    _errorCount = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _warningCount;

        /// <summary>
        /// Anzahl der Warnings
        /// </summary>
        public int WarningCount
        {
            get { return _warningCount; }
            set
            {
                if (value != _warningCount)
                {
                    _warningCount = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _notifyCount;

        /// <summary>
        /// Anzahl der Notifys
        /// </summary>
        public int NotifyCount
        {
            get { return _notifyCount; }
            set
            {
                if (value != _notifyCount)
                {
                    _notifyCount = value;
                    OnPropertyChanged();
                }
            }
        }

        private int _tipCount;

        /// <summary>
        /// Anzahl der Tips
        /// </summary>
        public int TipCount
        {
            get { return _tipCount; }
            set
            {
                if (value != _tipCount)
                {
                    _tipCount = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        /// <summary>
        /// Each value maps to one fixed text and message type in ShowUpdateMessageInner;
        /// BackupVeraltet also needs a day count in info.
        /// </summary>
        public enum UpdateMeldung
        {
            LtUpdateVorhanden,
            LtUpdateHeruntergeladen,
            LtUpdateInstalliert,
            LtKeinUpdateVorhanden,
            LtKeinServer,
            KoUpdateVorhanden,
            KoUpdateHeruntergeladen,
            KoKeinUpdateVorhanden,
            KoKeinServer,
            LtUpdateNichtInstalliert,
            LtUpdateSystemNeustart,
            LtUpdateAppNeustart,
            LtUpdateCanceled,
            UpdateSigniertFehler,
            BackupVeraltet,
            BackupNichtVorhanden
        }
    }

}
