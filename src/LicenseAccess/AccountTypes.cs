namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The account kinds a licence can include.</summary>
    public enum AccountTypes
    {
        Punkte,
        Sachwert,
        Versicherung
    }
}
