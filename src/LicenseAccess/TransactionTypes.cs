namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The payment kinds a licence can include.</summary>
    public enum TransactionTypes
    {
        InternetueberweisungListe,
        Dauerauftrag,
        Terminauftrag,
        Ausgabe,
        Beleg,
        Prepaidhandy
    }
}
