// Stand-in for the banking engine LetsTrade (the application object and its adapter), which cannot be had. It
// reaches no bank: exchange rates are read from a local rates file whose path is a setting.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using LT5Banking.Interface;

namespace Rendazo.DalraNex.LetsTrade.Contracts
{
    public class LetsTradeApp
    {
        private static LetsTradeApp _instance;

        private readonly LetsTradeAdapter _adapter = new LetsTradeAdapter();

        public static LetsTradeApp Instance
        {
            get { return _instance ?? (_instance = new LetsTradeApp()); }
        }

        /// <summary>
        /// The rates file (setting "LetsTrade.Kursdatei"). Its first line is "Basis;&lt;code&gt;", each further
        /// line "yyyy-MM-dd;&lt;code&gt;;&lt;units per unit of the base&gt;" with a dot as decimal separator.
        /// </summary>
        public string Kursdatei { get; set; } = ConfigurationManager.AppSettings["LetsTrade.Kursdatei"];

        public LetsTradeAdapter GetAdapter()
        {
            return _adapter;
        }
    }

    public class LetsTradeAdapter
    {

        /// <summary>The rates of the last <paramref name="days"/> days: units of the target per unit of the base,
        /// crossed over the file's base currency.</summary>
        public ExchangeRateResult GetExchangeRate(string baseCode, string targetCode, int days)
        {
            var kursdatei = LetsTradeApp.Instance.Kursdatei;
            if (string.IsNullOrEmpty(kursdatei) || !File.Exists(kursdatei))
            {
                return new ExchangeRateResult { ErrorCode = 1, Message = "Kursdatei nicht gefunden: " + kursdatei };
            }
            var zeilen = File.ReadAllLines(kursdatei).Where(z => !string.IsNullOrWhiteSpace(z)).Select(z => z.Split(';')).ToList();
            var dateiBasis = zeilen.First()[1].Trim();
            var tage = new Dictionary<DateTime, Dictionary<string, decimal>>();
            foreach (var teile in zeilen.Skip(1))
            {
                var datum = DateTime.ParseExact(teile[0].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (!tage.TryGetValue(datum, out var kurse))
                {
                    kurse = new Dictionary<string, decimal> { { dateiBasis, 1m } };
                    tage[datum] = kurse;
                }
                kurse[teile[1].Trim()] = decimal.Parse(teile[2].Trim(), CultureInfo.InvariantCulture);
            }
            var ab = DateTime.Today.AddDays(-days);
            var result = new List<ExchangeRate>();
            foreach (var tag in tage.Where(t => t.Key > ab && t.Key <= DateTime.Today).OrderBy(t => t.Key))
            {
                if (tag.Value.TryGetValue(baseCode, out var basis) && tag.Value.TryGetValue(targetCode, out var ziel) && basis != 0)
                {
                    result.Add(new ExchangeRate { Date = tag.Key, CurrencyTo = targetCode, Rate = ziel / basis });
                }
            }
            return new ExchangeRateResult { ExchangeRates = result };
        }
    }
}
