/*
 * Holds the usage figures of the program for the info centre: counts of budgets, documents,
 * categories, securities and other stored items, and yes/no flags for the features in use.
 * PluginFactory.CreateMgPluginModel gives an instance whose counts start at 0 and whose flags
 * start at false, and the caller sets each value before the model is read.
 */
namespace Rendazo.DalraNex.Services.Infocenter.Plugin.Interfaces
{
    /// <summary>The usage figures of the program sent to the info centre.</summary>
    public interface IDalraNexPlugin
    {
        int AnzahlBudgets { get; set; }
        int AnzahlDokumente { get; set; }
        int AnzahlKategorien { get; set; }
        int AnzahlEigeneRegeln { get; set; }
        int AnzahlWertpapiere { get; set; }
        int AnzahlFahrzeuge { get; set; }
        int AnzahlVerbraucher { get; set; }
        int AnzahlFinanzierungsbausteine { get; set; }
        int AnzahlTermine { get; set; }
        int AnzahlPrognoseDAs { get; set; }
        int AnzahlInternDAs { get; set; }
        int AnzahlOfflineDAs { get; set; }
        int AnzahlOnlineDAs { get; set; }
        int AnzahlEigeneAuswertungen { get; set; }
        int AnzahlFehlerfreieStarts { get; set; }
        /// <summary>
        /// From here on the members are yes/no flags; the factory's model leaves each one false
        /// until it is set.
        /// </summary>
        bool KursdienstGebucht { get; set; }
        bool BseAktiv { get; set; }
        bool OnlineBseAktiv { get; set; }
        bool ZahlungserinnerungAktiv { get; set; }
        bool KontotickerAktiv { get; set; }
        bool NutztBusinessKategorien { get; set; }
        bool NutztSteuervorschau { get; set; }
        bool NutztAuswertungsdatum { get; set; }
        bool NutztFremdwaehrung { get; set; }
        bool NutztAltersvorsorge { get; set; }
        bool UpdatesAutomatischInstallieren { get; set; }
        bool BankingUpdatesEigeneBanken { get; set; }
        bool BankingUpdatesAutomatischInstallieren { get; set; }
    }
}
