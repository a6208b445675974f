using System;
using Rendazo.Utils.Interfaces;

namespace Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs
{
    /// <summary>A request to convert between the home currency and a foreign currency.</summary>
    public class WaehrungsCalculatorPublishArgs : PublishArgs
    {
        public Direction Direction { get; set; }

        public Waehrung Waehrung { get; set; }

        public decimal Kurs { get; set; }

        public decimal Betrag { get; set; }

        public bool Runden { get; set; }

        public int Nachkommastellen { get; set; }

        public DateTime Datum { get; set; }

        public decimal Result { get; set; }
    }
}
