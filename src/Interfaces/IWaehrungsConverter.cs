/*
 * Converts an amount from one currency into another at a given date.
 */
using System;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public interface IWaehrungsConverter
    {
        decimal Convert(decimal amount, string currencySymbol, string toCurrency, DateTime date);
    }
}
