using System;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The currencies and exchange rates of the open data file.</summary>
    public interface IWaehrungsCache : IWaehrungsInfo
    {
        event WaehrungsCacheKurseChangedEventHandler KurseChangedEvent;

        Waehrung Hauswaehrung { get; }

        decimal GetKursValueByDate(Waehrung waehrung, DateTime datum);

        Waehrung WaehrungByKuerzel(string kuerzel);
    }
}
