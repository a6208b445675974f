using System;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs
{
    /// <summary>A request to convert an amount from one currency code to another.</summary>
    public class WaehrungsConverterPublishArgs : PublishArgs
    {
        public decimal Amount { get; set; }

        public string CurrencySymbol { get; set; }

        public string ToCurrency { get; set; }

        public DateTime Date { get; set; }

        public decimal Result { get; set; }
    }
}
