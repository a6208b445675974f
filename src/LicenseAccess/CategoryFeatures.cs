namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The category trees a licence can include.</summary>
    public enum CategoryFeatures
    {
        Familienkasse,
        Geschaeftlich,
        Steuerkategorie,
        Projekte,
        Vorgang
    }
}
