/*
 * Contract for a disposable model over Buchung entities that works within one IUnitOfWork supplied
 * through Init. It exposes repositories for Buchung and Konto. Most operations act on a given set
 * of Buchung items: categories, read state, marks, legitimation, deletion and Umbuchung. Save is
 * offered as a separate call, and CalculateAccountBalance is an event that listeners can subscribe
 * to.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interface
{
    public interface IBuchungModel : IDisposable
    {
        IEntityRepository<Buchung> BuchungsRepository { get; }

        IEntityRepository<Konto> KontenRepository { get; }

        IEnumerable<Buchung> Buchungen { get; }

        /// <summary>
        ///     Datenbankkontext für diese Verkettung
        /// </summary>
        IUnitOfWork UnitOfWork { get; }

        event EventHandler<EventArgs> CalculateAccountBalance;

        void Init(IUnitOfWork unitOfWork);

        bool MarkAsRead(Buchung buchung);

        /// <summary>
        /// Builds a search expression from the text and the given columns, each of which supplies
        /// its visibility and bound property name.
        /// </summary>
        string BuildSearchExpression(string searchText, IEnumerable<ISearchableGridItem> columns);

        void SetCategoryForSelectedEntities(IEnumerable<Buchung> buchungen, Kategorie kategorie, CategoryTrees tree, bool withSave);

        void MarkReadUnread(object obj, IEnumerable<Buchung> selectedOnes);

        bool KennzeichneBuchungen(Kennzeichnung k, IEnumerable<Buchung> selected);

        void SetDeLegitimierenStatus(IEnumerable<Buchung> list, bool status);

        IEnumerable<Bankverbindung> GetBankverbindungenByBuchungen(IEnumerable<Buchung> selectedItems);

        void LegitimateAdress(IEnumerable<Buchung> selctedItems, IEnumerable<Buchung> transactions);

        void CancelLegitimateAdress(IEnumerable<Buchung> selectedItems);

        bool Delete(bool isAccount, IEnumerable<Buchung> selectedItems);

        void DoUmbuchung(IEnumerable<Buchung> selectedItems);

        void UndoUmbuchung(IEnumerable<Buchung> selectedItems);

        bool HandleSplitDelete(Buchung buchung);

        bool IgnoreMarkAsRead(Buchung buchung);

        void SetIgnoreMarkAsRead(Buchung buchung);

        void Save();
    }
}
