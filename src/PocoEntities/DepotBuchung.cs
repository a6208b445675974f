using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>A booking of a depot.</summary>
    public class DepotBuchung
    {
        /// <summary>The category tree that holds the tax categories of the bookings; None when there is none.
        /// The classes here keep no derived values, so <paramref name="force"/> changes nothing.</summary>
        public static CategoryTrees Steuerbaum { get; private set; }

        public static void InitSteuerkategorie(CategoryTrees steuerBaum, bool force)
        {
            Steuerbaum = steuerBaum;
        }
    }
}
