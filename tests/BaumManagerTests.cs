/*
 * Checks that the tree manager builds its items from stored trees. It writes six trees and one
 * category through the default unit of work, saves and reopens the data, then resolves
 * IBaumManager and checks names, texts and the unlicensed state. It then renames a tree and adds a
 * category through a second unit of work, and expects the manager to show the new name and raise
 * CategoriesChanged. Reset finally empties the items.
 */
using System;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class BaumManagerTests
    {
        [Fact]
        public void TreesOfTheDataFileFollowTheLicenceTheirNamesAndTheirCategories()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                var namen = new[] { "Familie", "Firma", "Steuer", "Projekte", "Vorgänge", "Extra" };
                for (int i = 0; i < namen.Length; i++)
                {
                    // IDs run 1 to 6; only index 2 (ID 3, "Steuer") gets the Steuer type, and the
                    // others get type 0.
                    uow.GetRepository<Baum>().Add(new Baum { BaumID = i + 1, Baumbezeichnung = namen[i], Typ = i == 2 ? (int)CategoryTreeType.Steuer : 0 });
                }
                uow.GetRepository<Kategorie>().Add(new Kategorie { KategorieID = 10, BaumID = 2 });
                uow.Save();
                data.Reopen();

                var manager = DataProviderContainer.Resolve<IBaumManager>();
                // Six trees are stored, but only the first five names are expected in Items, in ID
                // order.
                Assert.Equal(namen.Take(5), manager.Items.Select(b => b.Bezeichnung));
                Assert.Equal("Steuer-Kategorie auswählen (Strg+3)", manager.Baum3.ToolTip);
                Assert.Equal("Firma zuweisen", manager.GetBaumItem(CategoryTrees.GESCHAEFTLICH).MenuHeader);
                Assert.Same(manager.Baum1, manager.KategorieBaum);
                Assert.Equal(CategoryTrees.STEUER, Buchung.Steuerbaum);
                // Nothing is licensed here, so no tree can be used or shown.
                Assert.All(manager.Items, b => Assert.False(b.Enabled || b.Show));
                Assert.False(manager.CanChangeFilter);

                // Trees and categories changed elsewhere are taken over.
                // Without a licence the categories are never read here; a repository tells only of rows it has read.
                uow = DataProviderContainer.DefaultUnitOfWork;
                uow.GetRepository<Kategorie>().GetAll().ToList();
                int geaendert = 0;
                // Counts CategoriesChanged calls; any count above zero passes, so the check is not
                // tied to a number of calls.
                manager.CategoriesChanged += (s, e) => geaendert++;
                using (var andere = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Andere"))
                {
                    andere.GetRepository<Baum>().GetById(2).Baumbezeichnung = "Geschäft";
                    andere.GetRepository<Kategorie>().Add(new Kategorie { KategorieID = 11, BaumID = 4 });
                    andere.Save();
                }
                Assert.Equal("Geschäft", manager.Baum2.Bezeichnung);
                Assert.True(geaendert > 0);

                // Reset is given the fresh unit of work read above, and must leave Items empty.
                manager.Reset(uow);
                Assert.Empty(manager.Items);
            }
        }
    }
}
