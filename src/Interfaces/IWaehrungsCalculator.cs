/*
 * Converts a foreign-currency amount at a given date into the home currency, rounding by default.
 */
using System;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public interface IWaehrungsCalculator
    {
        decimal ConvertFremdwaehrungToHauswaehrung(decimal betrag, DateTime datum, Waehrung waehrung, bool runden = true);
    }
}
