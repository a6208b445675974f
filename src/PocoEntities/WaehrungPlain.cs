/*
 * Holds only a currency's code and symbol; Copy moves exactly these two values between any two
 * IWaehrungPlain objects.
 */
namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A detached copy of a currency's plain data.</summary>
    public class WaehrungPlain : IWaehrungPlain
    {
        public string Kuerzel { get; set; }

        public string Symbol { get; set; }

        public static void Copy(IWaehrungPlain source, IWaehrungPlain target)
        {
            target.Kuerzel = source.Kuerzel;
            target.Symbol = source.Symbol;
        }
    }
}
