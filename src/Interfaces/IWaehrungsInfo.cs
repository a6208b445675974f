/*
 * Looks up currencies by symbol or by Kuerzel, and gives the number of decimal digits for an ISO
 * currency symbol.
 */
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The currency data Money needs.</summary>
    public interface IWaehrungsInfo
    {
        IWaehrungPlain WaehrungPlainBySymbol(string symbol);

        IWaehrungPlain WaehrungPlainByKuerzel(string kuerzel);

        byte GetDecimalDigits(string isoCurrencySymbol);
    }
}
