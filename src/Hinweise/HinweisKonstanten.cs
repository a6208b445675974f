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
    }
}
