namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a booking row (the Buchungstyp column).</summary>
    public enum BuchungsTyp
    {
        /// <summary>Booked on the account.</summary>
        Konto = 0,

        /// <summary>A booking of an order that waits in the outbox.</summary>
        Terminbuchung = 1,

        /// <summary>A booking of a securities depot.</summary>
        Depotbuchung = 3,

        /// <summary>Left out of budget sums.</summary>
        Buchung = 9
    }
}
