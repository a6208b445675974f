namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>The kind of a depot order, as stored in DepotOrder.OrderTyp.</summary>
    public enum OrderTyp
    {
        Kauf = 1,
        Verkauf = 2,
        Einlieferung = 3,
        Auslieferung = 4,
        Umtausch = 5,
        LiveTrade = 6,
        KaufStücke = 7,
        Bonusaktie = 8,
        Split = 9,
        Gewinn = 10,
        Verlust = 11,
        Ausschüttung = 12,
        Faellig = 13,
        Nachkauf = 14
    }
}
