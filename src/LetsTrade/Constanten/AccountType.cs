/*
 * Lists the kinds of accounts. No member has an explicit value, so each takes its position from 0:
 * Giro is 0 and Sammler is 30. Inserting or reordering members changes the number of every member
 * that follows.
 */
namespace Rendazo.DalraNex.LetsTrade.Constanten
{
    /// <summary>The kinds of accounts.</summary>
    public enum AccountType
    {
        Giro,
        Bargeld,
        Geldkarte,
        Haushaltsbuch,
        Sparkonto,
        Festgeldkonto,
        Bausparkonto,
        Rentenkonto,
        Sparplan,
        Kredit,
        Kreditkarte,
        Hypothekarkredit,
        Versicherungsvertrag,
        Sachwert,
        AktienDepot,
        FestzinsDepot,
        Punktekonto,
        Zahlungsdienstekonto,
        Covervalue,
        Tagesgeld,
        Festgeld,
        Kapitalanlage,
        Privatkredit,
        Baufinanzierung,
        Ratenkredit,
        KreditkarteDirect,
        Bauspar,
        Sonstige_Anlage,
        Versicherung,
        Depot,
        Sammler
    }
}
