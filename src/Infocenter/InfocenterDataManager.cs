/*
 * Gathers a snapshot of product, client, operating-system and licence data, plus database-derived
 * plugin data, into public properties that callers read after calling CollectData. Most values
 * come from static licence and settings sources. The plugin data and message IDs are read through
 * the unit of work passed to the constructor. The manager listens for that unit's Disposing event
 * and then drops its reference, so CollectData must run while the unit is still alive. Each plugin
 * is serialized to a JSON string; the second plugin is optional, and any failure while building it
 * is logged and the plugin is left out.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.LicenseAccess;
using System.Collections.Generic;
using System.Linq;
using Rendazo.DalraNex.Services.Infocenter.Plugin;
using Rendazo.DalraNex.Services.Infocenter.Plugin.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.Schnellerfassung.Interfaces;
using Rendazo.Utils.Classes;
using System;
using Rendazo.Banking.Adapter.Interfaces;
using Rendazo.Banking.Adapter.Extensions;
using Microsoft.Practices.Prism;
using static Rendazo.DalraNex.LetsTrade.Constanten.MgConstanten;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>
    /// Exposes the values only after CollectData has filled them; before that, reference-type
    /// properties are null and value types hold their defaults.
    /// </summary>
    internal class InfocenterDataManager : IInfocenterDataManager
    {
        #region Private Felder

        /// <summary>
        /// Set to null once the unit of work announces its own disposal; every repository access in
        /// this class goes through it.
        /// </summary>
        private IUnitOfWork _unitOfWork;

        #endregion

        #region Konstruktoren (1)

        public InfocenterDataManager(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            // Subscribing lets the manager learn when the unit of work is torn down, so it does
            // not go on using a disposed unit.
            _unitOfWork.Disposing += UnitOfWorkOnDisposing;
        }

        #endregion

        #region Private Methoden (1)

        private void UnitOfWorkOnDisposing(IUnitOfWork unitOfWork)
        {
            // Reacts only to its own unit of work, and only once: after the field is cleared, a
            // repeated event fails the null check.
            if (ReferenceEquals(_unitOfWork, unitOfWork) && _unitOfWork != null)
            {
                // Unsubscribing removes the unit's delegate reference to this manager before the
                // field is cleared.
                _unitOfWork.Disposing -= UnitOfWorkOnDisposing;
                _unitOfWork = null;
            }
        }

        #endregion

        #region Oeffentliche Methoden (1)

        /// <summary>
        /// Overwrites every property on each call and builds new lists, so repeated calls replace
        /// the old snapshot rather than add to it.
        /// </summary>
        public void CollectData()
        {
            ProductInfo_Product = LicenseService.ProduktConfig.ProduktNameInfoCenter;
            // A null or empty derivative or edition is reported as "Standard".
            ProductInfo_Derivative = !string.IsNullOrEmpty(LicenseService.ProduktConfig.Derivat) ? LicenseService.ProduktConfig.Derivat : "Standard";
            ProductInfo_Edition = !string.IsNullOrEmpty(LicenseService.ProduktConfig.Edition) ? LicenseService.ProduktConfig.Edition : "Standard";
            ProductInfo_Version = GetVersion();
            ProductInfo_Partner = LicenseService.ProduktConfig.Partner;
            // Guid.Parse throws a FormatException for a value that is not a GUID; that exception
            // leaves CollectData, and the properties assigned before it keep their new values.
            ClientInfo_ClientId = System.Guid.Parse(LicenseService.LtGuid);
            ClientInfo_UserId = System.Guid.Parse(ProgrammEinstellungen.UserGuid);
            ClientInfo_LanguageCode = "DE";
            ClientInfo_RendazoAccount = null;
            ClientInfo_CustomerNumber = null;
            ClientInfo_PushToken = null;
            ClientInfo_MailAddress = null;
            ClientInfo_UsageDaysNetto = ProgrammEinstellungen.DayCounter;
            // The net figure is a stored day counter, while the gross figure is computed from the
            // activation date.
            ClientInfo_UsageDaysBrutto = GetUsingStageBrutto();
            ClientInfo_DataProcessingAgreementIssuedOn = null;
            // Fresh lists are built on each call so earlier results do not pile up.
            ClientInfo_ReceivedMessages = new List<System.Guid>();
            ClientInfo_ReceivedMessages.AddRange(GetReceivedMessages());
            ClientInfo_ReadMessages = new List<System.Guid>();
            ClientInfo_ReadMessages.AddRange(GetReceivedMessages());
            ClientInfo_LastLogin = ProgrammEinstellungen.LastLogin; 
            ClientInfo_UsageCount = ProgrammEinstellungen.StartCounter;
            OperatingSystem_Platform = "Windows";
            OperatingSystem_Version = System.Environment.OSVersion.Version;
            RendazoDrm_SubscriptionStatus = GetSubscriptionStatus();
            // A licence with no subscription end is reported as never expiring, using
            // DateTime.MaxValue.
            RendazoDrm_ExpirationDate = LicenseService.SubscriptionEnd ?? System.DateTime.MaxValue;
            RendazoDrm_AdvertisementCodeNumber = LicenseService.WKZ;
            RendazoDrm_ProductSerial = null;
            // Registration is the inverse of CanDoRegistration: if registration is still possible,
            // the product counts as unregistered.
            RendazoDrm_IsRegistered = !LicenseService.CanDoRegistration(); // CanDoRegistration, im Mandanten oder Einzellizenz beim Client, GS4Assistant
            RendazoDrm_Payload = (int)LicenseService.ActivePayload;
            InfoCenterPlugins = new List<string>();
            // This plugin entry is added on every call, and an exception while building it
            // propagates. The second entry is added only when its JSON is non-empty, which is not
            // the case when building it failed.
            InfoCenterPlugins.Add(GetLtPlugin());
            string mgPlugin = GetMgPlugin();
            if (!string.IsNullOrEmpty(mgPlugin))
            {
                InfoCenterPlugins.Add(mgPlugin);
            }
        }

        #endregion

        #region Properties

        public List<string> InfoCenterPlugins { get; set; }

        public int RendazoDrm_Payload { get; set; }

        public bool RendazoDrm_IsRegistered { get; set; }

        public string RendazoDrm_ProductSerial { get; set; }

        public string RendazoDrm_AdvertisementCodeNumber { get; set; }

        public System.DateTime RendazoDrm_ExpirationDate { get; set; }

        public string RendazoDrm_SubscriptionStatus { get; set; }

        public System.Version OperatingSystem_Version { get; set; }

        public string OperatingSystem_Platform { get; set; }

        public List<System.Guid> ClientInfo_ReadMessages { get; set; }

        public List<System.Guid> ClientInfo_ReceivedMessages { get; set; }

        public System.DateTime? ClientInfo_DataProcessingAgreementIssuedOn { get; set; }

        public System.DateTime? ClientInfo_LastLogin { get; set; }

        public int ClientInfo_UsageDaysBrutto { get; set; }

        public int ClientInfo_UsageDaysNetto { get; set; }

        public int ClientInfo_UsageCount { get; set; }  // ProgrammEinstellungen.StartCounter

        public string ClientInfo_MailAddress { get; set; }

        public string ClientInfo_PushToken { get; set; }

        public string ClientInfo_CustomerNumber { get; set; }

        public string ClientInfo_RendazoAccount { get; set; }

        public string ClientInfo_LanguageCode { get; set; }

        public System.Guid ClientInfo_UserId { get; set; }  // UserGUID aus LT5.INI 

        public System.Guid ClientInfo_ClientId { get; set; }  // LTClientGuid

        public string ProductInfo_Product { get; set; }

        public string ProductInfo_Derivative { get; set; }  // z.B. DalraNex Basic, Premium oder Pro

        public string ProductInfo_Edition { get; set; }  //// z.B. DalraNex Edition Advanced, Edition Pro oder Vermögen oder Standard

        public System.Version ProductInfo_Version { get; set; }

        public string ProductInfo_Partner { get; set; }

        #endregion

        #region Private Methoden (5)

        private string GetLtPlugin()
        {
            // The model comes from the factory, and its version is a fixed string, independent of
            // the product version.
            ILetstradePlugin plugin = PluginFactory.CreateLtPluginModel();
            plugin.Version = "1.0.0.0";
            foreach (ErrorReport errorReport in _unitOfWork.GetRepository<ErrorReport>().GetAll())
            {
                // Tracking IDs that do not parse as a GUID are skipped silently.
                if (System.Guid.TryParse(errorReport.TrackingID, out System.Guid trackingId))
                {
                    plugin.ErrorReportingIds.Add(trackingId);
                }
            }
            // Bankverbindungen
            foreach (Konto konto in _unitOfWork.GetRepository<Konto>().GetAll())
            {   
                // .Result blocks until the account's query completes; a failure surfaces as an
                // AggregateException that is not caught here.
                ISupportedTransactionsResponse response = konto.GetSupportedTransactionsAsync().Result;
                var gvList = new List<string>();
                foreach (ISupportedTransaction transaction in response.Transactions)
                {
                    // Only transactions the account itself supports are listed, each as the
                    // ToString text of its transaction value.
                    if (transaction.AccountSupported)
                    {
                        gvList.Add(transaction.Transaction.ToString());
                    }
                }
                var contact =  konto.GetLtContact();
                var ltBankAccount = PluginFactory.CreateBankAccessModel();
                ltBankAccount.BankCode = konto.BLZ;
                ltBankAccount.Bic = konto.BIC;
                ltBankAccount.AccountType = konto.Kontotyp.Bezeichnung;
                ltBankAccount.SecurityMethods = konto.TANMedium;  // TANVerfahrenkonto aus Letstrade
                // With no contact found, the URL stays null.
                ltBankAccount.Url = contact?.CommAdress;
                ltBankAccount.FinTsVersion = konto.HBCIVersion;
                ltBankAccount.AccessType = konto.GetLtAccessType().Name;
                ltBankAccount.SupportedGvs.AddRange(gvList);
                // The contact is disposed after the model is added, once its address has been
                // copied, and only if it implements IDisposable.
                plugin.BankAccessItems.Add(ltBankAccount);
                (contact as IDisposable)?.Dispose();
            }

            // Returns the whole model, with error IDs and bank accesses, as a JSON string.
            return JsonSerializer.ToJson(plugin);
        }

        // Default Plugin ist festgelegt: siehe Konstanten
        private string GetMgPlugin()
        {
            // Any exception during collection is logged and turns into an empty string, which
            // CollectData treats as "no plugin".
            try
            {
                IDalraNexPlugin plugin = PluginFactory.CreateMgPluginModel();
                plugin.KursdienstGebucht = LicenseService.WertpapierKursaktualisierungErlaubt(true);
                plugin.AnzahlBudgets = _unitOfWork.GetRepository<Budget>().Count();
                plugin.AnzahlDokumente = _unitOfWork.GetRepository<Dokument>().Count();
                // The category count is set only when the feature is licensed; otherwise it keeps
                // the model's default.
                if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.DockAnsichtKategorien))
                {
                    plugin.AnzahlKategorien = _unitOfWork.GetRepository<Kategorie>().Count();
                }

                // Counts only user-defined rules, leaving out entries flagged as system rules.
                plugin.AnzahlEigeneRegeln = _unitOfWork.GetRepository<Regelverwaltung>().Count(c => c.Systemregel == false);
                plugin.AnzahlWertpapiere = _unitOfWork.GetRepository<Wertpapier>().Count();
                plugin.AnzahlFahrzeuge = _unitOfWork.GetRepository<VDAutoTyp>().Count();  // VD Fahrzeug
                plugin.AnzahlVerbraucher = _unitOfWork.GetRepository<VdSwhZaehler>().Count();  // VD Verbraucher
                // The financing count is the sum of three separate repositories.
                plugin.AnzahlFinanzierungsbausteine = _unitOfWork.GetRepository<Hypoth>().Count() + _unitOfWork.GetRepository<Leben>().Count() + _unitOfWork.GetRepository<Bauspar>().Count();  // Ds_Finanzierung
                plugin.AnzahlTermine = _unitOfWork.GetRepository<Termin>().Count();
                // The four location counts include only entries with Turnus above zero, so entries
                // with Turnus 0 appear only in AnzahlTermine.
                plugin.AnzahlPrognoseDAs = _unitOfWork.GetRepository<Termin>().Count(t => t.Location == (int)DaLocation.Visual && t.Turnus > 0);
                plugin.AnzahlInternDAs = _unitOfWork.GetRepository<Termin>().Count(t => t.Location == (int)DaLocation.Local && t.Turnus > 0);
                plugin.AnzahlOfflineDAs = _unitOfWork.GetRepository<Termin>().Count(t => t.Location == (int)DaLocation.Datasafe && t.Turnus > 0);
                plugin.AnzahlOnlineDAs = _unitOfWork.GetRepository<Termin>().Count(t => t.Location == (int)DaLocation.Online && t.Turnus > 0);
                plugin.AnzahlEigeneAuswertungen = _unitOfWork.GetRepository<AuswertungNeu>().Count(a => a.Group == "Eigene Auswertungen");
                // If the container yields no manager, the null-conditional chain falls back to
                // false.
                plugin.BseAktiv = DataProviderContainer.Resolve<IBseManager>()?.GetLocalBseActiveStatus(_unitOfWork) ?? false;
                plugin.OnlineBseAktiv = DataProviderContainer.Resolve<IBseManager>()?.GetOnlineBseActiveStatus() ?? false;
                // Set only when the feature is licensed and the configuration is not a stick
                // setup; otherwise the model default remains.
                if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.ZahlungserinnerungBhv) && !ProductConfigurationManager.Instance.IsStick)
                {
                    plugin.ZahlungserinnerungAktiv = DataProviderContainer.Resolve<Interfaces.IZeManager>().DatabaseActive;
                }

                plugin.KontotickerAktiv = _unitOfWork.GetRepository<Konto>().Any(k => k.KontotickerAktivAsBool == true);
                // True as soon as any tree entry has type 4 or 5.
                plugin.NutztBusinessKategorien = _unitOfWork.GetRepository<Baum>().Any(b => b.Typ == 4 || b.Typ == 5);
                if (LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.SteuerVorauszExtern))
                {
                    int steuerjahr = DataProviderContainer.Resolve<Interfaces.ISteuervorschauExtern>().GetCurrentSteuerjahr();
                    // True when the current tax year has a row with a non-null preview amount; the
                    // flag is only set when the feature is licensed.
                    plugin.NutztSteuervorschau = _unitOfWork.GetRepository<Steuerschaetzer>().FirstOrDefault(s => s.steuerjahrID == steuerjahr && s.VorschauergebnisBetrag != null) != null;
                }

                plugin.NutztAuswertungsdatum = ProgrammEinstellungen.AuswertungsdatumVerwenden;
                Waehrung hauswaehrung = DataProviderContainer.Resolve<Interfaces.IWaehrungsCache>().Hauswaehrung;
                // True when any account's currency ID differs from the home currency's ID; with no
                // home currency, each account is compared against null.
                plugin.NutztFremdwaehrung = _unitOfWork.GetRepository<Konto>().Any(k => k.WaehrungID != hauswaehrung?.WaehrungID);
                plugin.NutztAltersvorsorge = ModuleTracker.ModuleIsUsed(TrackType.Altersvorsorge);
                plugin.UpdatesAutomatischInstallieren = ProgrammEinstellungen.UpdatesAutomatischInstallieren;
                plugin.BankingUpdatesEigeneBanken = ProgrammEinstellungen.BankingUpdatesEigeneBanken;
                plugin.BankingUpdatesAutomatischInstallieren = ProgrammEinstellungen.BankingUpdatesAutomatischInstallieren;
                plugin.AnzahlFehlerfreieStarts = ProgrammEinstellungen.StartsWithoutException;
                // The JSON of this model becomes the optional second plugin entry.
                return JsonSerializer.ToJson(plugin);
            }
            catch (System.Exception ex)
            {
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }

        private static System.Version GetVersion()
        {
            // Delegates to the shared utility so the reported version matches the rest of the
            // program.
            return Rendazo.Utils.Classes.Utils.GetVersion();
        }

        /// <summary>
        /// Returns whole days since activation, or 0 when there is no activation date.
        /// </summary>
        private static int GetUsingStageBrutto()
        {
            int result = 0;
            if (LicenseService.ActivationDate != null)
            {
                // TimeSpan.Days truncates partial days. Activation yesterday at 18:00 gives 6
                // hours from midnight today, so 0. A future activation gives a negative result.
                result = (System.DateTime.Today - LicenseService.ActivationDate.Value).Days;
            }
            return result;
        }

        /// <summary>
        /// Liefert eine Liste an NachrichtenIds zurück
        /// </summary>
        private List<System.Guid> GetReceivedMessages()
        {
            // Message IDs that do not parse as a GUID are skipped, so the list can be shorter than
            // the table.
            List<System.Guid> ids = new List<System.Guid>();
            foreach (Info info in _unitOfWork.GetRepository<Info>().GetAll())
            {
                if (System.Guid.TryParse(info.MessageID, out System.Guid messageId))
                {
                    ids.Add(messageId);
                }                
            }
            return ids;
        }

        /// <summary>
        /// The first matching check wins. For example, an active trial with an expired subscription
        /// yields "TRIAL", because IsTrial is checked before the expired state. "AG" is the
        /// fallback when no check matches.
        /// </summary>
        private static string GetSubscriptionStatus()
        {
            string result;
            if (LicenseService.AboStatus == RendazoDrmAboStatus.Subscription)
            {
                result = "AGV";
            }
            else if (LicenseService.IsTrial)
            {
                result = "TRIAL";
            }
            else if (LicenseService.AboStatus == RendazoDrmAboStatus.SubscriptionExpired)
            {
                result = "AGoV";
            }
            else if (LicenseService.Unlimited)
            {
                result = "UNLIMITED";
            }
            else
            {
                result = "AG";
            }

            return result;
        }
        #endregion
    }
}
