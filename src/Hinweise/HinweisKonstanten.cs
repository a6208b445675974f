namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>The ids of the program's notices.</summary>
    public static class HinweisKonstanten
    {
        /// <summary>No internet connection could be made.</summary>
        public const int HKeineInternetVerbindungHergestellt = 101;

        /// <summary>An error message with its text.</summary>
        public const int HFehlermeldung = 102;
    }
}
