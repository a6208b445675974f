namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum BasicFeatures
    {
        DockAnsichtKategorien,
        ZahlungserinnerungBhv,
        SteuerVorauszExtern,
        MenuAnsichtBrowser
    }
}
