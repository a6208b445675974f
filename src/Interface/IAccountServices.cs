using Rendazo.DalraNex.Services.PocoEntities;
using System.Threading.Tasks;

namespace Rendazo.DalraNex.Services.Interface
{
    /// <summary>
    /// Interface für Konto- und Kategoriendienste.
    /// </summary>
    public interface IAccountServices
    {
        /// <summary>
        /// Changes how the account is accessed. Runs asynchronously, and the result tells whether
        /// the change was made.
        /// </summary>
        Task<bool> ChangeZugangsart(Konto konto);
    }
}
