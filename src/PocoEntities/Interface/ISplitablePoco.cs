using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>A row that can be split into parts: the main row holds the parts, a part knows its main row.</summary>
    public interface ISplitablePoco
    {
        decimal? Betrag { get; set; }

        /// <summary>The main row of a part, or null; setting it makes the row a part of that main row.</summary>
        ISplitablePoco HauptSplit { get; set; }

        IEnumerable<ISplitablePoco> SplitSet { get; }
    }
}
