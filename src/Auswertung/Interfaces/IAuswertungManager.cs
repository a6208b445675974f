using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Auswertung.Interfaces
{
    /// <summary>The reports module, handed in by the program.</summary>
    public interface IAuswertungManager<T>
    {
        /// <summary>All reports the user can open.</summary>
        IEnumerable<AuswertungParameter> GetAvailableAuswertungParameter();
    }
}
