using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>One timed run of an operation; Seconds holds milliseconds.</summary>
    public class PerformanceLog : PocoBase
    {
        public int PerformanceLogID { get; set; }

        public string Key { get; set; }

        public System.DateTime? Datum { get; set; }

        public decimal? Seconds { get; set; }
    }
}
