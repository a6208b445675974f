using System;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A period of days; an open end is <see cref="MaxDate"/>.</summary>
    public class Zeitraum
    {
        /// <summary>The open upper end of a period.</summary>
        public static DateTime MaxDate { get; } = new DateTime(9999, 12, 31);

        public DateTime? Von { get; set; }

        public DateTime? Bis { get; set; }

        /// <summary>The first day the period covers.</summary>
        public DateTime? CalcVon => Von;

        /// <summary>The last day the period covers.</summary>
        public DateTime? CalcBis => Bis;
    }
}
