namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum TransactionTypes
    {
        Online
    }
}
