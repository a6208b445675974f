namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>What a payment command does: a booking, or one without import files.</summary>
    public enum PaymentTransactionTask
    {
        Buchung,
        OhneImportDateien
    }
}
