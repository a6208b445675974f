/*
 * Gives the category trees of the open data file as IBaumItem entries: three numbered trees and
 * the category tree, plus a lookup by CategoryTrees. Reset hands in the unit of work, and
 * CategoriesChanged notifies listeners.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The category trees of the open data file.</summary>
    public interface IBaumManager
    {
        bool CanChangeFilter { get; }

        event EventHandler<EventArgs> CategoriesChanged;

        void Reset(IUnitOfWork unitOfWork);

        IEnumerable<IBaumItem> Items { get; }

        IBaumItem GetBaumItem(CategoryTrees tree);

        IBaumItem Baum1 { get; }

        IBaumItem Baum2 { get; }

        IBaumItem Baum3 { get; }

        IBaumItem KategorieBaum { get; }
    }
}
