using System.Collections.Generic;
using Rendazo.DalraNex.Services.LicenseAccess;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Gibt alle in der Lizenz enthaltenen Kontoarten zurück
    /// </summary>
    public static class KontoartFactory
    {
        /// <summary>
        /// Built on the first call and then returned as it is, so license changes after that call
        /// are not reflected.
        /// </summary>
        private static List<Kontoart> _list;

        /// <summary>
        /// All three maps need an entry for every licensed AccountTypes value, because a missing
        /// key throws KeyNotFoundException in GetKontoartCollection.
        /// </summary>
        private static readonly Dictionary<AccountTypes, string> _bezeichnung;
        private static readonly Dictionary<AccountTypes, int> _ids;
        private static readonly Dictionary<AccountTypes, string> _gruppe;
        //Barmittel = Deckung der Alltagsausgaben
        //Geldanlage = Vermögensbildung auf zB Spar und Tagesgeldkonten
        //Bindlichkeiten = Beschaffung von Geld über Kredit und Hypothek
        //Sonderkonten = Bildung von Vermögen durch Sammelns von Guthaben des andern
        //Depots = Sammlung von Wertpapier und Sachwerten
        // sind Gruppenüberschriften im Kontenauswahldialog
        static KontoartFactory()
        {
            _bezeichnung = new Dictionary<AccountTypes, string>
                               {
                                   {AccountTypes.Giro, "Girokonto"},
                                   {AccountTypes.Bar, "Bargeldkonto"},
                                   {AccountTypes.Haushaltsbuch, "Haushaltsbuch"},
                                   {AccountTypes.Geldkarte, "Geldkarte"},
                                   {AccountTypes.Sparbuch, "Sparbuch/Sparkonto"},
                                   {AccountTypes.Festgeld, "Tages-/Festgeldkonto"},
                                   {AccountTypes.Bauspar, "Bausparvertrag"},
                                   {AccountTypes.Sparplan, "Sparplan"},
                                   {AccountTypes.Kreditkarte, "Kreditkarte"},
                                   {AccountTypes.Roka, "Hypothek"},
                                   {AccountTypes.Kredit, "Kredit"},
                                   {AccountTypes.Wertpapierdepot, "Wertpapierdepot"},
                                   {AccountTypes.Sachwertdepot, "Sachwertdepot"},
                                   {AccountTypes.Versicherungsdepot, "Versicherungsdepot"},
                                   {AccountTypes.PayPal, "PayPal"},
                                   {AccountTypes.Punktekonto, "Punktekonto"}
                               };

            // Fixed KontoTypId per account type, and every value is distinct.
            _ids = new Dictionary<AccountTypes, int>
                       {
                           {AccountTypes.Giro, 101},
                           {AccountTypes.Bar, 102},
                           {AccountTypes.Haushaltsbuch, 105},
                           {AccountTypes.Geldkarte, 103},
                           {AccountTypes.Sparbuch, 201},
                           {AccountTypes.Festgeld, 202},
                           {AccountTypes.Bauspar, 204},
                           {AccountTypes.Sparplan, 206},
                           {AccountTypes.Kreditkarte, 303},
                           {AccountTypes.Roka, 304},
                           {AccountTypes.Kredit, 301},
                           {AccountTypes.Wertpapierdepot, 501},
                           {AccountTypes.Sachwertdepot, 402},
                           {AccountTypes.Versicherungsdepot, 401},
                           {AccountTypes.PayPal, 106},
                           {AccountTypes.Punktekonto, 601}
                       };

            _gruppe = new Dictionary<AccountTypes, string>
                          {
                              {AccountTypes.Giro, "Barmittel"},
                              {AccountTypes.Bar, "Barmittel"},
                              {AccountTypes.Haushaltsbuch, "Barmittel"},
                              {AccountTypes.Geldkarte, "Barmittel"},
                              {AccountTypes.Sparbuch, "Geldanlage"},
                              {AccountTypes.Festgeld, "Geldanlage"},
                              {AccountTypes.Bauspar, "Geldanlage"},
                              {AccountTypes.Sparplan, "Geldanlage"},
                              {AccountTypes.Kreditkarte, "Verbindlichkeiten"},
                              {AccountTypes.Roka, "Verbindlichkeiten"},
                              {AccountTypes.Kredit, "Verbindlichkeiten"},
                              {AccountTypes.Wertpapierdepot, "Depots"},
                              {AccountTypes.Sachwertdepot, "Depots"},
                              {AccountTypes.Versicherungsdepot, "Depots"},
                              {AccountTypes.PayPal, "Sonderkonten"},
                              {AccountTypes.Punktekonto, "Sonderkonten"}
                          };
        }

        /// <summary>
        /// Vorläufig als IEnumerable zurückgeben, könnte später aus einer Datei gelesen und so um eigene Arten erweitert werden
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Kontoart> GetKontoartCollection()
        {
            // Every call returns the same list instance.
            if (_list != null)
            {
                return _list;
            }

            _list = new List<Kontoart>();

            // Nur die Typen, die lizensiert sind
            foreach (AccountTypes id in (AccountTypes[])System.Enum.GetValues(typeof(AccountTypes)))
            {
                // An account kind named twice in the enum is listed once.
                if (LicenseService.ProduktConfig.Features.IsAllowed(id) && !_list.Exists(k => k.AccountType == id))
                {
                    var k = new Kontoart
                                {
                                    Bezeichnung = _bezeichnung[id],
                                    KontoTypId = _ids[id],
                                    AccountType = id,
                                    Gruppe = _gruppe[id]
                                };

                    _list.Add(k);
                }
            }

            return _list;
        }
    }

    /// <summary>
    /// Repräsentiert die Kompos, die laut Lizenz zur Verfügung gestellt werden dürfen
    /// Ist im Prinzip nur ein AccountType ergänzt um die Bezeichnung und Id, nur damit man im Kontoart-Dialog eine Liste von Kontoarten hat
    /// und die zu jeder Kontoart-Kennung ausgelesen werden kann
    /// </summary>
    public class Kontoart
    {
        public string Gruppe { get; set; }
        public string Bezeichnung { get; set; }
        public int KontoTypId { get; set; }
        /// <summary>
        /// Not set by KontoartFactory, so it is false for all entries it creates.
        /// </summary>
        public bool IstHaupkontoart { get; set; }

        public AccountTypes AccountType { get; set; }
        /// <summary>
        /// The text shown for the entry in the Kontoart dialog.
        /// </summary>
        public override string ToString()
        {
            return this.Bezeichnung;
        }
    }
}
