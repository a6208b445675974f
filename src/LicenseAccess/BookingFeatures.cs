/*
 * Booking licence features; SplittBuchungen and UmbuchungsVorlagen are aliases that equal
 * Splitbuchung and Umbuchungen.
 */
namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum BookingFeatures
    {
        Auswertungsdatum,
        Splitbuchung,
        Umbuchungen,
        SplittBuchungen = Splitbuchung,
        UmbuchungsVorlagen = Umbuchungen
    }
}
