/*
 * Builds the info centre's plugin models behind their interfaces, so callers only ever work with
 * the interfaces and never with the private classes. Each call returns a new object: its
 * collections are fresh empty lists ready for Add, and every other property starts at its default
 * (null, 0 or false). A caller makes an ILetstradePlugin, adds bank access models from
 * CreateBankAccessModel to its BankAccessItems, and fills a separate IDalraNexPlugin with the
 * usage figures.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.Infocenter.Plugin.Interfaces;

namespace Rendazo.DalraNex.Services.Infocenter.Plugin
{
    /// <summary>Creates the plugin models of the info centre data, with empty collections.</summary>
    public static class PluginFactory
    {
        /// <summary>
        /// Returns a new banking model each time: Version starts null, and both collections are
        /// empty lists.
        /// </summary>
        public static ILetstradePlugin CreateLtPluginModel()
        {
            return new LetstradePlugin();
        }

        public static IBankAccessModel CreateBankAccessModel()
        {
            return new BankAccessModel();
        }

        /// <summary>
        /// Returns a new usage figures model, with every count at 0 and every flag false until it
        /// is set.
        /// </summary>
        public static IDalraNexPlugin CreateMgPluginModel()
        {
            return new DalraNexPlugin();
        }

        /// <summary>
        /// The collections are get-only, so callers add to the lists and remove from them but can
        /// never swap them; a reference to a list held elsewhere therefore stays current.
        /// </summary>
        private class LetstradePlugin : ILetstradePlugin
        {
            public string Version { get; set; }
            public ICollection<Guid> ErrorReportingIds { get; } = new List<Guid>();
            public ICollection<IBankAccessModel> BankAccessItems { get; } = new List<IBankAccessModel>();
        }

        /// <summary>
        /// Its strings start null, and SupportedGvs is a separate empty list for each instance.
        /// </summary>
        private class BankAccessModel : IBankAccessModel
        {
            public string BankCode { get; set; }
            public string Bic { get; set; }
            public string AccountType { get; set; }
            public string SecurityMethods { get; set; }
            public string Url { get; set; }
            public string FinTsVersion { get; set; }
            public string AccessType { get; set; }
            public ICollection<string> SupportedGvs { get; } = new List<string>();
        }

        /// <summary>
        /// Plain settable properties with no checks: any value, a negative count included, is
        /// stored as given.
        /// </summary>
        private class DalraNexPlugin : IDalraNexPlugin
        {
            public int AnzahlBudgets { get; set; }
            public int AnzahlDokumente { get; set; }
            public int AnzahlKategorien { get; set; }
            public int AnzahlEigeneRegeln { get; set; }
            public int AnzahlWertpapiere { get; set; }
            public int AnzahlFahrzeuge { get; set; }
            public int AnzahlVerbraucher { get; set; }
            public int AnzahlFinanzierungsbausteine { get; set; }
            public int AnzahlTermine { get; set; }
            public int AnzahlPrognoseDAs { get; set; }
            public int AnzahlInternDAs { get; set; }
            public int AnzahlOfflineDAs { get; set; }
            public int AnzahlOnlineDAs { get; set; }
            public int AnzahlEigeneAuswertungen { get; set; }
            public int AnzahlFehlerfreieStarts { get; set; }
            public bool KursdienstGebucht { get; set; }
            public bool BseAktiv { get; set; }
            public bool OnlineBseAktiv { get; set; }
            public bool ZahlungserinnerungAktiv { get; set; }
            public bool KontotickerAktiv { get; set; }
            public bool NutztBusinessKategorien { get; set; }
            public bool NutztSteuervorschau { get; set; }
            public bool NutztAuswertungsdatum { get; set; }
            public bool NutztFremdwaehrung { get; set; }
            public bool NutztAltersvorsorge { get; set; }
            public bool UpdatesAutomatischInstallieren { get; set; }
            public bool BankingUpdatesEigeneBanken { get; set; }
            public bool BankingUpdatesAutomatischInstallieren { get; set; }
        }
    }
}
