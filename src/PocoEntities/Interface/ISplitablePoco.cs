using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.PocoEntities.Interface
{
    /// <summary>A row that can be split into parts: a main row with its split parts.</summary>
    public interface ISplitablePoco
    {
        decimal? Betrag { get; set; }

        /// <summary>The main row of a split part, else null.</summary>
        ISplitablePoco HauptSplit { get; set; }

        /// <summary>The split parts of a main row.</summary>
        IEnumerable<ISplitablePoco> SplitSet { get; }
    }
}
