namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The account kinds a licence can include; Punkte, Sachwert and Versicherung name three of them again.</summary>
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
        Punktekonto,
        Punkte = Punktekonto,
        Sachwert = Sachwertdepot,
        Versicherung = Versicherungsdepot
    }
}
