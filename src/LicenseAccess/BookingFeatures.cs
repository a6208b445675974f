namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum BookingFeatures
    {
        Auswertungsdatum
    }
}
