/*
 * Transaction kinds a licence can include, numbered 0 to 6 from Online.
 */
namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum TransactionTypes
    {
        Online,
        InternetueberweisungListe,
        Dauerauftrag,
        Terminauftrag,
        Ausgabe,
        Beleg,
        Prepaidhandy
    }
}
