/*
 * Publish arguments for converting between two foreign currencies. They carry the source and
 * target currency with their rates, the amount, the rounding switch and number of decimals, the
 * date, and a Result property for the converted amount.
 */
using System;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs
{
    /// <summary>A request to convert between two foreign currencies.</summary>
    public class FremdWaehrungToFremdWaehrungPublishArgs : PublishArgs
    {
        public Waehrung WaehrungVon { get; set; }

        public Waehrung WaehrungZu { get; set; }

        public decimal KursVon { get; set; }

        public decimal KursZu { get; set; }

        public decimal Betrag { get; set; }

        public bool Runden { get; set; }

        public int Nachkommastellen { get; set; }

        public DateTime Datum { get; set; }

        public decimal Result { get; set; }
    }
}
