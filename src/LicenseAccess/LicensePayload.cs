namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The payload of the active licence.</summary>
    public enum LicensePayload
    {
        None
    }
}
