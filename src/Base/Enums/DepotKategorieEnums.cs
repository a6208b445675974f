/*
 * Maps a depot booking category to the text shown for it.
 */
namespace Rendazo.DalraNex.Services.Base.Enums
{
    public static class DepotKategorieEnums
    {
        /// <summary>The display name of a depot booking category.</summary>
        public static string GetKategoriename(KategorieEnumDepot kategorie)
        {
            switch (kategorie)
            {
                case KategorieEnumDepot.Gewinn:
                    return "Kursgewinn";
                case KategorieEnumDepot.Verlust:
                    return "Kursverlust";
                // Any other value, SachwertBuchung (-501) or a number without a member, gives
                // "Sachwertbuchung".
                default:
                    return "Sachwertbuchung";
            }
        }
    }
}
