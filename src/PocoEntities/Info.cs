/*
 * Holds one info-centre message as a plain entity with a numeric id, a text id, the message text,
 * an optional date range and display settings; it has no logic of its own.
 */
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A message of the info centre, as received from the news service.</summary>
    public class Info : PocoBase
    {
        public int InfoID { get; set; }

        /// <summary>
        /// A text id of the message, kept apart from the numeric InfoID.
        /// </summary>
        public string MessageID { get; set; }

        public string MessageText { get; set; }

        /// <summary>
        /// Null leaves this end of the range unset.
        /// </summary>
        public System.DateTime? DateFrom { get; set; }

        public System.DateTime? DateTo { get; set; }

        public int? DaysToShow { get; set; }

        public int? Priority { get; set; }

        public int? Show { get; set; }

        public int? Hideable { get; set; }
    }
}
