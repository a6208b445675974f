using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;

namespace Rendazo.DalraNex.Services.Schnellerfassung.Interfaces
{
    /// <summary>The quick entry (BSE) module, handed in by the program.</summary>
    public interface IBseManager
    {
        bool GetLocalBseActiveStatus(IUnitOfWork unitOfWork);

        bool GetOnlineBseActiveStatus();
    }
}
