/*
 * Keeps the program's settings as static properties that read from and write to the shared Config
 * store. Each setting is addressed by a section name and a key, and a default is returned when
 * nothing is stored. Getters pass only section, key and default, while setters also pick a scope
 * (Machine, Database or LocalDir). Some setters also push the value into ConfigurationProvider,
 * the banking adapter or the logging level, and several raise change notification on the lazily
 * created shared Instance. ToViewModel and FromViewModel copy settings to and from any object by
 * matching property names and types through reflection.
 */
using Rendazo.BankingAdapter;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Base;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.BaseClasses;
using Rendazo.Utils.Classes.Extensions;
using Unity;
using System;
using System.Linq;
using System.Reflection;

namespace Rendazo.DalraNex.Services.Configurations.Einstellungen
{
    #region P
    /// <summary>
    /// Derives from NotifyPropertyChanged so the one shared instance can announce changes. Apart
    /// from ShowOverlay, every setting is static and keeps no value in memory, so each read goes
    /// back to Config and sees whatever was last written there.
    /// </summary>
    public class ProgrammEinstellungen : NotifyPropertyChanged
    {
        #region Enumeration
        /// <summary>
        /// Persisted as its integer value by AutoBelegDruck (Yes 0, No 1, Ask 2), so inserting or
        /// reordering members would change what already stored numbers mean.
        /// </summary>
        public enum YesNoAsk : int
        {
            Yes = 0,
            No,
            Ask
        };

        /// <summary>
        /// Persisted as 0 for Auto and 1 for Info by ProgramUpdateOptions and BankingUpdateOptions;
        /// both getters turn any other stored number into Info.
        /// </summary>
        public enum UpdateOptions
        {
            Auto,
            Info
        }
        #endregion



        /// <summary>
        /// Backing field for Instance; stays null until Instance is first read.
        /// </summary>
        private static ProgrammEinstellungen _instance;

        /// <summary>
        /// Creates the shared object on first access and returns that same object afterwards.
        /// Static setters call OnPropertyChanged on this object, so a listener must subscribe to
        /// Instance; an object made with new never receives those notifications.
        /// </summary>
        public static ProgrammEinstellungen Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ProgrammEinstellungen();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The only setting held in memory instead of Config: it starts false on every run, is
        /// never persisted, and its setter notifies on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        private bool _showOverlay = false;
        public bool ShowOverlay
        {
            get { return _showOverlay; }
            set
            {
                _showOverlay = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Held only in memory for the running process; it starts at Production and is never
        /// written to or read from Config.
        /// </summary>
        public static FinanzblickDeploymentPlatform FbPlatform { get; set; } = FinanzblickDeploymentPlatform.Production;

        /// <summary>
        /// Evaluated once, when the static members are initialized. If the command line contains
        /// the test-server argument, Test is used, otherwise Production. Later changes to the
        /// arguments have no effect unless the property is assigned directly.
        /// </summary>
        public static MobseDeploymentPlatform MobsePlatform { get; set; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.MobseUseTestServer) ? MobseDeploymentPlatform.Test : MobseDeploymentPlatform.Production;

        #region F/A
        public static string DatabaseDirectory
        {
            get
            {
                // An empty stored value falls back to the global database directory. The fallback
                // is computed again on each read and is not written back, so storing an empty
                // string restores the default location.
                string result = Config.GetStringProperty("Default", "DatabaseDirectory", "");
                if (result.IsNullOrEmpty())
                {
                    result = SpecialFolders.GlobalDatabaseDirectory(true);
                }

                return result;
            }
            // Written with Machine scope. The getter passes no scope, so reading does not depend
            // on which scope wrote the value.
            set { Config.SetProperty(Config.Scope.Machine, "Default", "DatabaseDirectory", value); }
        }

        public static bool ShowZuletztGeoeffnet
        {
            get { return Config.GetBoolProperty("Default", "ShowZuletztGeoeffnet", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "ShowZuletztGeoeffnet", value); }
        }

        public static int AnzahlZuletztGeoeffnet
        {
            // Defaults to 5 when nothing is stored. Neither getter nor setter checks the range, so
            // zero or negative counts are stored and returned as given.
            get { return Config.GetIntProperty("Default", "AnzahlZuletztGeoeffnet", 5); }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "AnzahlZuletztGeoeffnet", value); }
        }

        public static bool SearchOnlyForVisibleColumns
        {
            get { return Config.GetBoolProperty("Default", "SearchOnlyForVisibleColumns", true); }
            // Unlike the other settings in this region, this one is written with Database scope.
            set { Config.SetProperty(Config.Scope.Database, "Default", "SearchOnlyForVisibleColumns", value); }
        }
        #endregion

        #region Allgemein - Datenträger/Stick
        /// <summary>
        /// Auswerfen aktivieren
        /// Datenträger automatisch auswerfen
        /// </summary>
        public static bool StickEjectAutomatically
        {
            // The eject settings live in the "Stick" section instead of "Default", and all four
            // are written with Machine scope.
            get { return Config.GetBoolProperty("Stick", "StickEjectAutomatically", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Stick", "StickEjectAutomatically", value); }
        }

        /// <summary>
        /// Auswerfen aktivieren
        /// Mit Verzögerung
        /// </summary>
        public static bool StickEjectUseDelay
        {
            get { return Config.GetBoolProperty("Stick", "StickEjectUseDelay", false); }
            set { Config.SetProperty(Config.Scope.Machine, "Stick", "StickEjectUseDelay", value); }
        }

        /// <summary>
        /// Auswerfen aktivieren
        /// Verzögerung in Sekunden
        /// </summary>
        public static int StickEjectDelayInSeconds
        {
            // Defaults to 5 seconds. There is no range check, so negative or zero delays pass
            // through unchanged.
            get { return Config.GetIntProperty("Stick", "StickEjectDelayInSeconds", 5); }
            set { Config.SetProperty(Config.Scope.Machine, "Stick", "StickEjectDelayInSeconds", value); }
        }

        /// <summary>
        /// Vor dem Auswerfen rückfragen
        /// </summary>
        public static bool StickEjectAskAllways
        {
            // The key keeps the spelling of the property name; renaming either the key or the
            // property separately would break the pairing with stored values and with ToViewModel
            // and FromViewModel, which match by name.
            get { return Config.GetBoolProperty("Stick", "StickEjectAskAllways", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Stick", "StickEjectAskAllways", value); }
        }
        #endregion

        #region OnlineCenter
        public static int OnlineCenterTerminAuftraegeVorlaufzeit
        {
            // Defaults to 0 when nothing is stored; any int is accepted on write.
            get { return Config.GetIntProperty("Default", "OnlineCenterTerminAuftraegeVorlaufzeit", 0); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterTerminAuftraegeVorlaufzeit", value); }
        }

        public static int OnlineCenterSaveOnlineProtokoll
        {
            // Defaults to 60 when nothing is stored; the value is an int and is not range checked.
            get { return Config.GetIntProperty("Default", "OnlineCenterSaveOnlineProtokoll", 60); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterSaveOnlineProtokoll", value); }
        }

        public static bool OnlineCenterShowTranskationsProtokoll
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterShowTranskationsProtokoll", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterShowTranskationsProtokoll", value); }
        }

        public static bool OnlineCenterUpdateInfoCenter
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterUpdateInfoCenter", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterUpdateInfoCenter", value); }
        }

        /// <summary>
        /// Einstellung: Verwendungszweck des offenen Online-Mail gegenüber 
        /// dem aus dem OCV vorslagen
        /// </summary>
        public static bool OnlineCenterVerwendungszweckBevorzugen
        {
            // Defaults to false, while the sibling setting OnlineCenterEmpfaengerBevorzugen
            // defaults to true, so an unset database prefers the stored recipient but not the
            // stored purpose text.
            get { return Config.GetBoolProperty("Default", "OnlineCenterVerwendungszweckBevorzugen", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterVerwendungszweckBevorzugen", value); }
        }

        /// <summary>
        /// Einstellung: Name des offenen Online-Mail gegenüber 
        /// dem aus dem OCV vorslagen
        /// </summary>
        public static bool OnlineCenterEmpfaengerBevorzugen
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterEmpfaengerBevorzugen", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterEmpfaengerBevorzugen", value); }
        }

        public static bool OnlineCenterAutoSammler
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterAutoSammler", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterAutoSammler", value); }
        }

        public static bool AutomatischSammlerVersenden
        {
            get { return Config.GetBoolProperty("Default", "AutomatischSammlerVersenden", false); }
            set
            {
                // The value is stored first and the adapter feature is switched second. If getting
                // the adapter throws, the stored value is still kept. The getter reads only Config
                // and never asks the adapter.
                Config.SetProperty(Config.Scope.Database, "Default", "AutomatischSammlerVersenden", value);
                // Passes the same bool to the adapter under the feature name "CreateMultiDebit",
                // so Config and adapter stay in step only when this setter is used.
                LetsTradeApp.Instance.GetAdapter().SetFeature("CreateMultiDebit", value);
            }
        }

        public static bool OnlineCenterSaveEmpfaenger
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterSaveEmpfaenger", false) ; }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterSaveEmpfaenger", value);
                // Mirrors the value into ConfigurationProvider right after storing it, so code
                // that reads the provider sees the change without going back to Config.
                ConfigurationProvider.Instance.ProgrammEinstellungenOnlineCenterSaveEmpfaenger = value;
            }
        }

        public static bool OnlineCenterFilterZeroBookings
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterFilterZeroBookings", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterFilterZeroBookings", value); }
        }

        public static bool OnlineCenterRefreshOnlyHoldExchangesAndSecurities
        {
            get { return Config.GetBoolProperty("Default", "OnlineCenterRefreshOnlyHoldExchangesAndSecurities", true); }
            set {Config.SetProperty(Config.Scope.Database, "Default", "OnlineCenterRefreshOnlyHoldExchangesAndSecurities", value); }
        }

        public static bool KursdiensteBevorzugtAbrufen
        {
            get { return Config.GetBoolProperty("Default", "KursdiensteBevorzugtAbrufen", false); }
            set
            {
                // Only stores the value; unlike the setters around it, it raises no notification
                // and changes no adapter feature.
                Config.SetProperty(Config.Scope.Database, "Default", "KursdiensteBevorzugtAbrufen", value);
            }
        }
        #endregion

        public static bool EmpfaengerregelAktivieren
        {
            get { return Config.GetBoolProperty("Default", "EmpfaengerregelAktivieren", true); }
            set 
            {
                // Written with Machine scope, unlike the Database-scoped OnlineCenter settings. It
                // is then forwarded to the adapter as "ExecuteKernelRecipientRule".
                Config.SetProperty(Config.Scope.Machine, "Default", "EmpfaengerregelAktivieren", value);
                LetsTradeApp.Instance.GetAdapter().SetFeature("ExecuteKernelRecipientRule", value);
            }
        }
        public static bool LoggingLog
        {
            get { return Config.GetBoolProperty("Default", "LoggingLog", false); }
            set
            {
                // The order matters: the value must be stored before UpdateLogParameterDefault
                // runs. That method reads LoggingLog back from Config, and called earlier it would
                // apply the old value.
                Config.SetProperty(Config.Scope.Machine, "Default", "LoggingLog", value);
                ConfigurationProvider.Instance.ProgrammEinstellungenLoggingLog = value;
                UpdateLogParameterDefault();
            }
        }

        #region Buchungserfassung
        public static string AuftragsformularStandardkontoUeberweisung
        {
            // Returns an empty string when nothing is stored; unlike DatabaseDirectory, no
            // fallback is applied.
            get { return Config.GetStringProperty("Default", "AuftragsformularStandardkontoUeberweisung", ""); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularStandardkontoUeberweisung", value); }
        }

        public static string AuftragsformularStandardkontoBeleg
        {
            get { return Config.GetStringProperty("Default", "AuftragsformularStandardkontoBeleg", ""); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularStandardkontoBeleg", value); }
        }

        public static bool AuftragsformularTerminDauerauftraegeBeiBank
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularTerminDauerauftraegeBeiBank", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularTerminDauerauftraegeBeiBank", value); }
        }

        public static bool AuftragsformularManuelleDauerautraege
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularManuelleDauerautraege", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularManuelleDauerautraege", value); }
        }

        /// <summary>
        /// Belegerfassungsmaske
        /// bevorzugt online ausführen
        /// </summary>
        public static bool AuftragsformularWechselOnlineOffline
        {
            // Defaults to true when nothing is stored.
            get { return Config.GetBoolProperty("Default", "AuftragsformularWechselOnlineOffline", true); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularWechselOnlineOffline", value);
                // Notifies on every assignment, with no check whether the value actually changed.
                Instance.OnPropertyChanged();
            }
        }

        public static bool AuftragsformularShowMwSt
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularShowMwSt", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularShowMwSt", value); }
        }

        public static bool AuftragsformularShowMwStNebenBetrag
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularShowMwStNebenBetrag", false); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularShowMwStNebenBetrag", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool AuftragsformularCheckBlzKontoNummer
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularCheckBlzKontoNummer", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularCheckBlzKontoNummer", value); }
        }

        public static bool AuftragsformularUseSmartFill
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularUseSmartFill", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularUseSmartFill", value); }
        }

        public static bool AuftragsformularSmartFillVerwendungszweck
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularSmartFillVerwendungszweck", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularSmartFillVerwendungszweck", value); }
        }

        public static bool AuftragsformularSmartFillBetrag
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularSmartFillBetrag", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularSmartFillBetrag", value); }
        }

        public static bool AuftragsformularSmartFillKategorie
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularSmartFillKategorie", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularSmartFillKategorie", value); }
        }

        public static bool AuftragsformularSmartFillLastschriftdetails
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularSmartFillLastschriftdetails", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularSmartFillLastschriftdetails", value); }
        }

        public static bool AuftragsformularUseBelegErfassungOfflineKonten
        {
            // Defaults to false, like the SmartFill settings above it.
            get { return Config.GetBoolProperty("Default", "AuftragsformularUseBelegErfassungOfflineKonten", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularUseBelegErfassungOfflineKonten", value); }
        }

        public static bool AuftragsformularAutoVerwendungszweck
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularAutoVerwendungszweck", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularAutoVerwendungszweck", value); }
        }

        public static string BuchungslisteStandardKonto
        {
            get { return Config.GetStringProperty("Default", "BuchungslisteStandardKonto", ""); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "BuchungslisteStandardKonto", value); }
        }

        public static bool BuchungslisteMarkNeueBuchungen
        {
            get { return Config.GetBoolProperty("Default", "BuchungslisteMarkNeueBuchungen", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "BuchungslisteMarkNeueBuchungen", value); }
        }

        /// <summary>
        /// Zellen mit gleichen Wert in der Buchungsliste hervorheben
        /// </summary>
        public static bool ZellenMitGleichenWertenHervorheben
        {
            get { return Config.GetBoolProperty("Default", "ZellenMitGleichenWertenHervorheben", true); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "ZellenMitGleichenWertenHervorheben", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool BuchungslisteMarkAlsGelesen
        {
            get { return Config.GetBoolProperty("Default", "BuchungslisteMarkAlsGelesen", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "BuchungslisteMarkAlsGelesen", value); }
        }

        public static string DruckerStandardDrucker
        {
            // When nothing is stored, the default printer name is read afresh each time. This is
            // the only setting written with LocalDir scope.
            get { return Config.GetStringProperty("Default", "DruckerStandardDrucker", Printer.DefaultPrinterName); }
            set { Config.SetProperty(Config.Scope.LocalDir, "Default", "DruckerStandardDrucker", value); }
        }

        public static string DruckerVorlageUeberweisung
        {
            // When no template is stored, callers get this placeholder text instead of an empty
            // string, so code that checks for "no template" must compare against this exact text.
            get { return Config.GetStringProperty("Default", "DruckerVorlageUeberweisung", "-- keine Vorlage ausgewählt --"); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "DruckerVorlageUeberweisung", value); }
        }
        public static string DruckerVorlageEUUeberweisung
        {
            get { return Config.GetStringProperty("Default", "DruckerVorlageEUUeberweisung", "-- keine Vorlage ausgewählt --"); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "DruckerVorlageEUUeberweisung", value); }
        }

        public static YesNoAsk AutoBelegDruck
        {
            // The stored int is cast to YesNoAsk without a range check, so a stored 7 comes back
            // as an undefined enum value. PdfPreview, by contrast, falls back to a default for
            // unknown numbers.
            get { return (YesNoAsk)Config.GetIntProperty("Default", "AutoBelegDruck", (int)YesNoAsk.No); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AutoBelegDruck", (int)value); }
        }

        /// <summary>
        /// Klassische Datumsansicht in der Buchungsliste benutzen
        /// </summary>
        /// <remarks>Ein- und Ausschalten: Haken wurde gesetzt, ewns Einstellungsänderung gespeichert wird</remarks>
        public static bool KlassischeDatumsansicht
        {
            get { return Config.GetBoolProperty("Default", "KlassischeDatumsansicht", false); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "KlassischeDatumsansicht", value);
                // Stores the value, mirrors it into ConfigurationProvider, then notifies.
                // Listeners that react to the notification and read the provider therefore already
                // see the new value.
                ConfigurationProvider.Instance.KlassischeDatumsansicht = value;
                Instance.OnPropertyChanged();
            }
        }

        public static bool ZeitfilterBuchungsdatum
        {
            get { return Config.GetBoolProperty("Default", "ZeitfilterBuchungsdatum", false); }
            set 
            { 
                Config.SetProperty(Config.Scope.Database, "Default", "ZeitfilterBuchungsdatum", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool SplitInvertieren
        {
            get { return Config.GetBoolProperty("Default", "SplitInvertieren", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "SplitInvertieren", value); }
        }
        #endregion

        #region Buchungserfassung Steuerung diverse Daten

        public static bool AuftragsformularVWZKurzVorbelegen
        {
            get { return Config.GetBoolProperty("Default", "AuftragsformularVWZKurzVorbelegen", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "AuftragsformularVWZKurzVorbelegen", value); }
        }
        #endregion

        #region Zeitfilter
        public static bool AuswertungsdatumVerwenden
        {
            get {
                // The license check comes before the stored value. Without the Auswertungsdatum
                // feature this always reads false, even if true was stored.
                if (!LicenseService.ProduktConfig.Features.IsAllowed(BookingFeatures.Auswertungsdatum))
                    return false;

                return Config.GetBoolProperty("Default", "AuswertungsdatumVerwenden", false);
            }
            set
            {
                // The setter does not check the license. A value written while unlicensed is kept
                // and becomes visible once the feature is allowed.
                Config.SetProperty(Config.Scope.Database, "Default", "AuswertungsdatumVerwenden", value);
                Instance.OnPropertyChanged();
            }
        }
        #endregion

        #region Updates
        /// <summary>
        /// Messaging Techniker Updates
        /// automatisch Installieren
        /// </summary>
        public static bool UpdatesAutomatischInstallieren
        {
            get { return Config.GetBoolProperty("Default", "UpdatesAutomatischInstallieren", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "UpdatesAutomatischInstallieren", value); }
        }

        /// <summary>
        /// Messaging Techniker Updates
        /// Bankingdefinitionen automatisch Installieren
        /// </summary>
        public static bool BankingUpdatesAutomatischInstallieren
        {
            get { return Config.GetBoolProperty("Default", "BankingUpdatesAutomatischInstallieren", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "BankingUpdatesAutomatischInstallieren", value); }
        }

        /// <summary>
        /// Messaging Techniker Updates
        /// Bankingdefinitionen Eigene Banken Updates automatisch Installieren
        /// </summary>
        public static bool BankingUpdatesEigeneBanken
        {
            get { return Config.GetBoolProperty("Default", "BankingUpdatesEigeneBanken", true); }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "BankingUpdatesEigeneBanken", value); }
        }
        #endregion

        #region Zinsrechner
        public static double GlobalBarZins
        {
            // Defaults to 4.0 when nothing is stored; doubles are written as given, without
            // rounding or range checks.
            get { return Config.GetDoubleProperty("Default", "GlobalBarZins", 4.0); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalBarZins", value); }
        }

        public static double GlobalZinsNachFest
        {
            // Defaults to 8.5 when nothing is stored.
            get { return Config.GetDoubleProperty("Default", "GlobalZinsNachFest", 8.5); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalZinsNachFest", value);     }
        }

        public static bool GlobalNoTeilAusz
        {
            get { return Config.GetBoolProperty("Default", "GlobalNoTeilAusz", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalNoTeilAusz", value); }
        }

        public static bool GlobalAIBD365
        {
            get { return Config.GetBoolProperty("Default", "GlobalAIBD365", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalAIBD365", value); }
        }

        public static bool GlobalRateRestschuld
        {
            get { return Config.GetBoolProperty("Default", "GlobalRateRestschuld", false); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalRateRestschuld", value); }
        }

        public static bool GlobalRundung
        {
            get { return Config.GetBoolProperty("Default", "GlobalRundung", true); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "GlobalRundung", value); }
        }
        #endregion

        public static Enums.LastschriftenPruefen LastschriftenOption
        {
            // Like AutoBelegDruck, the stored int is cast to the enum without checking that it
            // names a defined member; the default is LastschriftenPruefen.Nein.
            get { return (Enums.LastschriftenPruefen)Config.GetIntProperty("Default", "LastschriftenOption", (int)Enums.LastschriftenPruefen.Nein); }
            set { Config.SetProperty(Config.Scope.Database, "Default", "LastschriftenOption", (int)value); }
        }

        public static int BlockHeight
        {
            // Defaults to 290 when nothing is stored. The setter notifies the shared instance, so
            // bound layouts can resize.
            get { return Config.GetIntProperty("Default", "BlockHeight", 290); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "BlockHeight", value);
                Instance.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Kontenansicht
        /// letztes Update Datum nebem Online Status anzeigen
        /// </summary>
        public static bool UseLastUpdateDate
        {
            // Section and key differ from the property name ("Startseite" /
            // "MeineKontenAktualisierenDatumAnzeigen"). Both getter and setter must keep using
            // that pair, or values stored earlier are no longer found.
            get { return Config.GetBoolProperty("Startseite", "MeineKontenAktualisierenDatumAnzeigen", false); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Startseite", "MeineKontenAktualisierenDatumAnzeigen", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool AccountFooterAlwaysVisible
        {
            get { return Config.GetBoolProperty("Startseite", "AccountFooterAlwaysVisible", true); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Startseite", "AccountFooterAlwaysVisible", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool PendingPaymentsFooterAlwaysVisible
        {
            get { return Config.GetBoolProperty("Startseite", "PendingPaymentsFooterAlwaysVisible", true); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Startseite", "PendingPaymentsFooterAlwaysVisible", value);
                Instance.OnPropertyChanged();
            }
        }

        public static bool EncryptDatabase
        {
            // Defaults to true, so an unset database reads as encrypted.
            get { return Config.GetBoolProperty("Security", "EncryptDatabase", true); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "EncryptDatabase", value); }
        }

        #region Regelmäßige Datensicherung
        public static bool CreateBackups
        {
            get { return Config.GetBoolProperty("Security", "CreateBackups", true); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "CreateBackups", value); }
        }

        public static string BackupDirectory
        {
            get
            {
                // An empty stored path falls back to the global backup directory. As with
                // DatabaseDirectory, the fallback is not written back.
                string result = Config.GetStringProperty("Security", "BackupDirectory", "");
                if (result.IsNullOrEmpty())
                {
                    result = SpecialFolders.GlobalBackupDirectory();
                }

                return result;
            }
            set { Config.SetProperty(Config.Scope.Database, "Security", "BackupDirectory", value); }
        }
        public static int MaxBackups
        {
            // Defaults to 5 when nothing is stored; any int, including zero or negative, is stored
            // as given.
            get { return Config.GetIntProperty("Security", "MaxBackups", 5); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "MaxBackups", value); }
        }
        public static int RemainingMinutesToNextTimedBackup
        {
            // Stored under the key "LastBackupTime", not under the property name. Changing the key
            // would make every stored value read as the default 0.
            get { return Config.GetIntProperty("Security", "LastBackupTime", 0); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "LastBackupTime", value); }
        }
        #endregion

        #region Zeitgesteuerte Datensicherung
        public static bool TimedBackup
        {
            // Lives in the "User" section, unlike the other backup settings in "Security".
            get { return Config.GetBoolProperty("User", "TimedBackup", false); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "User", "TimedBackup", value);
                Instance.OnPropertyChanged();
            }
        }

        public static int TimedBackupMinutes
        {
            // Defaults to 60 minutes. The setter notifies the shared instance without validating
            // the value.
            get { return Config.GetIntProperty("User", "TimedBackupMinutes", 60); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "User", "TimedBackupMinutes", value);
                Instance.OnPropertyChanged();
            }
        }

        public static DateTime LastTimedOrOnOpenBackup
        {
            get
            {
                string s = Config.GetStringProperty("User", "LastTimedOrOnOpenBackup", "");

                // Returns the stored date only if the text is non-empty and parses; anything else,
                // including unparsable text, yields DateTime.MinValue.
                if (!string.IsNullOrEmpty(s) && DateTime.TryParse(s, out DateTime result))
                {
                    return result;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            // Stored as text with DateTime.ToString(), and read back with DateTime.TryParse. Both
            // use the current culture, so a value written under one culture may not parse under
            // another and would then read as MinValue.
            set { Config.SetProperty(Config.Scope.Database, "User", "LastTimedOrOnOpenBackup", value.ToString()); }
        }
        #endregion

        #region Digitaler Tresor
        /// <summary>
        /// Digitalen Tresor - DT Anmeldedaten in Datenbank
        /// Einstellung
        /// </summary>
        public static bool SaveLoginDataInDT
        {
            get { return Config.GetBoolProperty("Security", "SaveLoginDataInDT", true); }
            set
            {
                // Compares against the value currently read from Config and writes and notifies
                // only on a real change. Because the default is true, assigning true to an unset
                // key stores nothing.
                if (SaveLoginDataInDT != value)
                {
                    Config.SetProperty(Config.Scope.Database, "Security", "SaveLoginDataInDT", value);
                    Instance.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Digitalen Tresor - Passwort speichern
        /// Einstellung
        /// </summary>
        public static bool SaveDTPassword
        {
            get { return Config.GetBoolProperty("Security", "SaveDTPassword", true); }
            set
            {
                // Same change check as SaveLoginDataInDT: no write and no notification when the
                // new value equals what Config currently returns, including the default true.
                if (SaveDTPassword != value)
                {
                    Config.SetProperty(Config.Scope.Database, "Security", "SaveDTPassword", value);
                    Instance.OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Einstellung: Digitalen Tresor nach Transaktion schließen
        /// </summary>
        public static bool CloseDtAfterTransaction
        {
            get { return Config.GetBoolProperty("Security", "CloseDtAfterTransaction", true); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "CloseDtAfterTransaction", value); }
        }
        #endregion

        #region Updates
        public static UpdateOptions ProgramUpdateOptions
        {
            get
            {
                // Any stored number other than 0 maps to Info. For example, a stored 5 reads as
                // Info, and nothing stored reads as Auto.
                int result = Config.GetIntProperty("Security", "ProgramUpdates", (int)UpdateOptions.Auto);
                switch (result)
                {
                    case (int)UpdateOptions.Auto:
                        return UpdateOptions.Auto;
                    default:
                        return UpdateOptions.Info;
                }
            }
            set
            {
                // Only Auto and Info are ever written: any enum value other than Auto, even an
                // undefined one, is stored as Info's number 1.
                switch (value)
                {
                    case UpdateOptions.Auto:
                        Config.SetProperty(Config.Scope.Machine, "Security", "ProgramUpdates", (int)UpdateOptions.Auto);
                        break;
                    default:
                        Config.SetProperty(Config.Scope.Machine, "Security", "ProgramUpdates", (int)UpdateOptions.Info);
                        break;
                }
            }
        }

        public static UpdateOptions BankingUpdateOptions
        {
            get
            {
                // Same mapping as ProgramUpdateOptions, but under the key "LTUpdates": 0 reads as
                // Auto, anything else as Info.
                int result = Config.GetIntProperty("Security", "LTUpdates", (int)UpdateOptions.Auto);
                switch (result)
                {
                    case (int)UpdateOptions.Auto:
                        return UpdateOptions.Auto;
                    default:
                        return UpdateOptions.Info;
                }
            }
            set
            {
                // Normalizes the value before writing, so only 0 or 1 reaches the "LTUpdates" key.
                switch (value)
                {
                    case UpdateOptions.Auto:
                        Config.SetProperty(Config.Scope.Machine, "Security", "LTUpdates", (int)UpdateOptions.Auto);
                        break;
                    default:
                        Config.SetProperty(Config.Scope.Machine, "Security", "LTUpdates", (int)UpdateOptions.Info);
                        break;
                }
            }
        }
        #endregion

        #region Sicherheit
        public static bool LockProgram
        {
            get { return Config.GetBoolProperty("Security", "LockProgram", false); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "LockProgram", value); }
        }

        public static int MinutesToLock
        {
            // Defaults to 10 minutes when nothing is stored; there is no lower bound, so 0 or
            // negative values are stored as given.
            get { return Config.GetIntProperty("Security", "MinutesToLock", 10); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "MinutesToLock", value); }
        }

        public static bool LockIfWindowsLocked
        {
            get { return Config.GetBoolProperty("Security", "LockIfWindowsLocked", false); }
            set { Config.SetProperty(Config.Scope.Database, "Security", "LockIfWindowsLocked", value); }
        }

        public static bool LoginWithPassword
        {
            get { return Config.GetBoolProperty("Security", "LoginWithPassword", false); }
            // Written with Machine scope, while the other lock settings in this region use
            // Database scope.
            set { Config.SetProperty(Config.Scope.Machine, "Security", "LoginWithPassword", value); }
        }
        #endregion

        public static int ApplicationStyle
        {
            // Defaults to 0 when nothing is stored; the setter raises no notification, so views do
            // not update from this change alone.
            get { return Config.GetIntProperty("Default", "ApplicationStyle", 0); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "ApplicationStyle", value);
            }
        }

        public static bool UseBrowser
        {
            get { return Config.GetBoolProperty("Default", "UseBrowser", true); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "UseBrowser", value);
            }
        }

        public static string Startseite
        {
            // Returns a fixed default address when nothing is stored. The setter stores any string
            // without checking it.
            get { return Config.GetStringProperty("Default", "Startseite", "https://www.vendor.example/go/265"); }
            set
            {
                Config.SetProperty(Config.Scope.Database, "Default", "Startseite", value);
            }
        }


        public static Enums.PreviewOptions PdfPreview
        {
            get
            {
                int i = Config.GetIntProperty("Dokument", "PdfPreview", (int)Enums.PreviewOptions.InternalPreview);
                // Unknown stored numbers fall back to InternalPreview, so a value from an enum
                // member that was later removed still reads as a valid option.
                return Enum.IsDefined(typeof(Enums.PreviewOptions), i) ? (Enums.PreviewOptions)i : Enums.PreviewOptions.InternalPreview;
            }
            set { Config.SetProperty(Config.Scope.Machine, "Dokument", "PdfPreview", (int)value); }
        }

        public static bool Twain19
        {
            get { return Config.GetBoolProperty("Dokument", "Twain19", false); }
            set { Config.SetProperty(Config.Scope.Database, "Dokument", "Twain19", value); }
        }

        public static bool NoTwainSources
        {
            get { return Config.GetBoolProperty("Dokument", "NoTwainSources", false); }
            set { Config.SetProperty(Config.Scope.Database, "Dokument", "NoTwainSources", value); }
        }

        /// <summary>
        /// Copies every setting whose public name and exact type match a public property of the
        /// view model, reading from here and writing into the view model. It returns true if the
        /// loop completes and false after logging any exception.
        /// </summary>
        public static bool ToViewModel(object viewmodel)
        {
            try
            {
                // GetProperties without binding flags returns public instance and public static
                // properties, so the list holds the static settings and also Instance and
                // ShowOverlay.
                var pisViewModel = viewmodel.GetType().GetProperties();
                var pisProgrammEinstellungen = typeof(ProgrammEinstellungen).GetProperties();

                foreach (PropertyInfo pi in pisViewModel)
                {
                    // Matches by property name only. View model properties without a counterpart
                    // here are skipped, and settings without a counterpart in the view model are
                    // left untouched.
                    PropertyInfo p = pisProgrammEinstellungen.FirstOrDefault(x => x.Name == pi.Name);
                    if (p != null)
                    {
                        // Types must be identical: for example, a view model int for the double
                        // GlobalBarZins, or a bool? for a bool setting, is skipped without error.
                        if (p.PropertyType == pi.PropertyType)
                        {
                            // A null target works for the static settings, which read Config here.
                            // ShowOverlay is an instance property, so a same-named bool in the
                            // view model makes this call throw and ends the copy in the catch
                            // block.
                            object o = p.GetValue(null, null);
                            pi.SetValue(viewmodel, o, null);
                        } 
                    }    
                }

                return true;
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Properties copied before it stay copied, and the
                // caller only sees false.
                DefaultLogging.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of ToViewModel: copies matching view model values into the settings through their
        /// setters. The setters' side effects therefore run for each matched property, such as
        /// adapter features, ConfigurationProvider mirrors, the log level and notifications, in the
        /// order GetProperties returns them.
        /// </summary>
        public static bool FromViewModel(object viewmodel)
        {
            try
            {
                var pisViewModel = viewmodel.GetType().GetProperties();
                var pisProgrammEinstellungen = typeof(ProgrammEinstellungen).GetProperties();

                foreach (PropertyInfo pi in pisViewModel)
                {
                    PropertyInfo p = pisProgrammEinstellungen.FirstOrDefault(x => x.Name == pi.Name);
                    if (p != null)
                    {
                        if (p.PropertyType == pi.PropertyType)
                        {
                            object o = pi.GetValue(viewmodel, null);
                            // A get-only setting such as DBGuid, or an instance property such as
                            // ShowOverlay, makes this call throw when the view model has a
                            // matching name and type. Setters with their own rules still apply
                            // them, so a ScaleFactor of 0 is ignored.
                            p.SetValue(null, o, null);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Returns false without logging. Settings written before the failing property keep
                // their new values, so a partial copy is possible.
                return false;
            }
        }

        #region Quittungsblock
        public static string LetzteNummer
        {
            get { return Config.GetStringProperty("Quittungsblock", "LetzteNummer", string.Empty); }
            set { Config.SetProperty(Config.Scope.Database, "Quittungsblock", "LetzteNummer", value); }
        }

        public static string LetzteSteuerNummer
        {
            get { return Config.GetStringProperty("Quittungsblock", "LetzteSteuerNummer", string.Empty); }
            set { Config.SetProperty(Config.Scope.Database, "Quittungsblock", "LetzteSteuerNummer", value); }
        }

        public static int LetzteKategoryId
        {
            // The stored key spells "ID" differently from the property name; -1 is returned when
            // nothing is stored.
            get { return Config.GetIntProperty("Quittungsblock", "LetzteKategoryID", -1); }
            set { Config.SetProperty(Config.Scope.Database, "Quittungsblock", "LetzteKategoryID", value); }
        }

        public static int LetzteKontoId
        {
            // Stored under the key "LetzteBuchungID" although the property is named LetzteKontoId;
            // -1 is returned when nothing is stored.
            get { return Config.GetIntProperty("Quittungsblock", "LetzteBuchungID", -1); }
            set { Config.SetProperty(Config.Scope.Database, "Quittungsblock", "LetzteBuchungID", value); }
        }
        #endregion

        public static string DBGuid
        {
            get
            {
                // The first read on a database without a GUID creates one and stores it with
                // Database scope. Every later read returns that stored GUID, so this getter writes
                // to Config as a side effect.
                string guid = Config.GetStringProperty("Datenbank", "GUID", string.Empty);
                if (string.IsNullOrEmpty(guid))
                {
                    guid = System.Guid.NewGuid().ToString();
                    Config.SetProperty(Config.Scope.Database, "Datenbank", "GUID", guid);
                }
                return guid;
            }
        }

        public static int DefaultDokumentArtId
        {
            get
            {
                 // Defaults to 2 when nothing is stored; written with Machine scope.
                 return Config.GetIntProperty("Default", "DefaultDokumentArtId", 2);
            }
            set { Config.SetProperty(Config.Scope.Machine, "Default", "DefaultDokumentArtId", value); }
        }

        public static int DefaultVertragstypId
        {
            get
            {
                // Defaults to 8 when nothing is stored; unlike DefaultDokumentArtId, it is written
                // with Database scope.
                return Config.GetIntProperty("Default", "DefaultVertragstypId", 8);
            }
            set { Config.SetProperty(Config.Scope.Database, "Default", "DefaultVertragstypId", value);  } 
        }        
        
        #region ShellViewModel
        public static double ScaleFactor
        {
            get 
            {
                // Rounds down to two decimals: a stored 1.256 reads as 1.25, and a stored 0.004
                // reads as 0. The small addend keeps 1.15 (114.99999... after * 100) at 1.15.
                var v = Math.Floor(Config.GetDoubleProperty("ShellViewModel", "ScaleFactor", 1.0) * 100 + 1e-9) / 100;
                // A rounded result of zero is replaced by 1.0. Following the example above, a
                // stored 0.004 floors to 0 and is returned as 1.0, so callers never get a zero
                // factor.
                return !v.EqualsWithDelta(0.0) ? v : 1.0;
            }
            set 
            {
                // Assigning zero is ignored: nothing is written and no notification is raised.
                // Other values are stored unrounded, so storing 1.256 keeps 1.256 in Config, while
                // the getter returns 1.25.
                if (!value.EqualsWithDelta(0.0))
                {
                    Config.SetProperty(Config.Scope.Machine, "ShellViewModel", "ScaleFactor", value);
                    Instance.OnPropertyChanged();
                }
            }
        }

        public static int StartCounter
        {
            // Defaults to 0 when nothing is stored; the "Shell" counters are written with Machine
            // scope and have no increment logic of their own, so callers read, change and write
            // them back.
            get { return Config.GetIntProperty("Shell", "StartCounter", 0); }
            set { Config.SetProperty(Config.Scope.Machine, "Shell", "StartCounter", value); }
        }

        public static int DayCounter
        {
            get { return Config.GetIntProperty("Shell", "DayCounter", 0); }
            set { Config.SetProperty(Config.Scope.Machine, "Shell", "DayCounter", value); }
        }

        public static DateTime DayCounterDate
        {
            // Uses the typed DateTime accessor, unlike LastTimedOrOnOpenBackup, which stores its
            // date as text; MinValue is returned when nothing is stored.
            get { return Config.GetDateTimeProperty("Shell", "DayCounterDate", DateTime.MinValue); }
            set { Config.SetProperty(Config.Scope.Machine, "Shell", "DayCounterDate", value); }
        }

        public static DateTime LastLogin
        {
            // Returns DateTime.MinValue when nothing is stored, which callers can test for as "no
            // previous login".
            get { return Config.GetDateTimeProperty("Shell", "LastLogin", DateTime.MinValue); }
            set { Config.SetProperty(Config.Scope.Machine, "Shell", "LastLogin", value); }
        }

        public static int StartsWithoutException
        {
            get { return Config.GetIntProperty("Shell", "StartsWithoutException", 0); }
            set { Config.SetProperty(Config.Scope.Machine, "Shell", "StartsWithoutException", value); }
        }

        public static string UserGuid
        {
            get { return Config.GetStringProperty("Shell", "UserGuid", string.Empty); }
            // Unlike DBGuid, no GUID is generated: an empty string is returned until one is set.
            // It is written with Database scope, while the rest of the "Shell" section uses
            // Machine scope.
            set { Config.SetProperty(Config.Scope.Database, "Shell", "UserGuid", value); }
        }
        #endregion

        /// <summary>
        /// Sets the global log level from the stored LoggingLog value, and is called by the
        /// LoggingLog setter after the value is stored.
        /// </summary>
        public static void UpdateLogParameterDefault()
        {
            // True selects Debug and false selects Fehler, so turning logging off does not silence
            // logging and still records entries at the Fehler level.
            DefaultLogging.LogLevel = LoggingLog ? Rendazo.Utils.Interfaces.RendazoLogLevel.Debug : Rendazo.Utils.Interfaces.RendazoLogLevel.Fehler;
        }
    }
    #endregion
}
