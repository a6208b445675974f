/*
 * Checks GridSortHelper with a minimal column setting and a two-property row type. Both the sort
 * string and the sorted rows follow the columns' sort indexes, and a column without an index is
 * ignored.
 */
using System.Linq;
using DevExpress.Data;
using Rendazo.DalraNex.Services.BaseClasses;
using Rendazo.UI.Controls.Classes;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    public class GridSortHelperTests
    {
        private class Spalte : IRendazoGridColumnSetting
        {
            public string PropertyName { get; set; }

            public int SortIndex { get; set; }

            public ColumnSortOrder SortOrder { get; set; }
        }

        public class Zeile
        {
            public string Name { get; set; }

            public decimal Betrag { get; set; }
        }

        [Fact]
        public void ListIsSortedByTheColumnsWithASortIndexInTheirOrder()
        {
            var zeilen = new[] { new Zeile { Name = "B", Betrag = 1 }, new Zeile { Name = "A", Betrag = 2 }, new Zeile { Name = "B", Betrag = 3 } };
            var spalten = new[]
            {
                new Spalte { PropertyName = "Betrag", SortIndex = 1, SortOrder = ColumnSortOrder.Descending },
                new Spalte { PropertyName = "Name", SortIndex = 0, SortOrder = ColumnSortOrder.Ascending },
                new Spalte { PropertyName = "Datum", SortIndex = -1, SortOrder = ColumnSortOrder.Ascending }
            };
            // Index 0 comes first, DESC marks descending order, and the column with index -1 is
            // left out.
            Assert.Equal("Name, Betrag DESC", GridSortHelper.MakeSortString(spalten));
            // Name ascending puts A (2) first; the two B rows tie, and Betrag descending orders
            // them 3 then 1.
            Assert.Equal(new[] { 2m, 3m, 1m }, GridSortHelper.SortSet(spalten, zeilen).Select(z => z.Betrag));
            // With no sorted column the same array instance comes back, not a copy.
            Assert.Same(zeilen, GridSortHelper.SortSet(spalten.Skip(2), zeilen));
        }
    }
}
