namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>The ids of the notices the program shows.</summary>
    public static class HinweisKonstanten
    {
        /// <summary>Unsaved changes: save them first.</summary>
        public const int HDatenGeaendert = 1;

        /// <summary>General information with a text.</summary>
        public const int HHinweisMeldung = 2;

        /// <summary>Asks to adapt the data to the licensed edition ({Produkt}, {Anpassungen}).</summary>
        public const int HDerivatPruefung = 3;

        /// <summary>The file is open in another program.</summary>
        public const int HDateiBereitsGeoeffnet = 20;

        /// <summary>The file could not be written (file name as text).</summary>
        public const int HFehlerExcelSpeichern = 21;

        /// <summary>Saving failed.</summary>
        public const int HSpeichernFehler = 22;

        /// <summary>Asks whether the document just made is to be opened (yes/no).</summary>
        public const int HErstelltesDokumentOeffnen = 23;

        /// <summary>The file could not be opened (file name as text).</summary>
        public const int HFehlerDateiOeffnen = 24;

        /// <summary>No internet connection could be made.</summary>
        public const int HKeineInternetVerbindungHergestellt = 101;

        /// <summary>An error message with its text.</summary>
        public const int HFehlermeldung = 102;
    }
}
