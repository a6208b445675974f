namespace Rendazo.DalraNex.Services.LicenseAccess
{
    public enum AccountTypes
    {
        Giro,
        Bar,
        Haushaltsbuch,
        Geldkarte,
        Sparbuch,
        Festgeld,
        Bauspar,
        Sparplan,
        Kreditkarte,
        Roka,
        Kredit,
        Wertpapierdepot,
        Sachwertdepot,
        Versicherungsdepot,
        PayPal,
        Punktekonto
    }
}
