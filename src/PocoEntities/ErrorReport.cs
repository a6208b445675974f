/*
 * Records a sent error report by its row id and the TrackingID string kept for it.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A sent error report.</summary>
    public class ErrorReport : PocoBase
    {
        public int ErrorReportID { get; set; }

        public string TrackingID { get; set; }
    }
}
