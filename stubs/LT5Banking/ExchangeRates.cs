// Stand-in for the banking engine LT5 (exchange-rate answer types), which cannot be had: the result of an
// exchange-rate query.
using System;
using System.Collections.Generic;

namespace LT5Banking.Interface
{
    /// <summary>One rate: units of CurrencyTo per unit of the base currency on a day.</summary>
    public class ExchangeRate
    {
        public DateTime Date { get; set; }

        public string CurrencyTo { get; set; }

        public decimal Rate { get; set; }
    }

    public class ExchangeRateResult : IDisposable
    {
        public string Message { get; set; } = "";

        public int ErrorCode { get; set; }

        public IEnumerable<ExchangeRate> ExchangeRates { get; set; } = new List<ExchangeRate>();

        public void Dispose()
        {
        }
    }
}
