namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The plain data of a currency.</summary>
    public interface IWaehrungPlain
    {
        string Kuerzel { get; set; }

        string Symbol { get; set; }
    }
}
