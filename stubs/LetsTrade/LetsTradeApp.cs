// Stand-in for the banking engine LetsTrade (the program's bridge to LT5), which cannot be had: its adapter keeps
// the kernel switches it is given, answers from the contacts given to the LT5 stand-in and reads exchange rates
// from a local rates file whose path is a setting. No bank is reached.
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
        private readonly Dictionary<string, bool> _features = new Dictionary<string, bool>();

        /// <summary>Switches a feature of the banking kernel on or off.</summary>
        public void SetFeature(string feature, bool enabled)
        {
            lock (_features)
            {
                _features[feature] = enabled;
            }
        }

        /// <summary>The name of the contact's active TAN procedure, or null.</summary>
        public string GetActiveTanMethod(LtContact contact, object account)
        {
            return contact?.ActiveTanMethod;
        }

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
