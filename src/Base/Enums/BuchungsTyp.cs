namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a booking (the raw value of Buchung.Buchungstyp).</summary>
    public enum BuchungsTyp
    {
        Buchung = 9
    }
}
