/*
 * Turns grid column settings into a sort order. Only columns with SortIndex >= 0 take part,
 * ordered by SortIndex ascending. GetCollectionView appends matching SortDescriptions to a view
 * after any it already holds. MakeSortString builds a System.Linq.Dynamic.Core ordering string,
 * which SortSet applies to any sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using System.Linq.Dynamic.Core;
using System.Text;

namespace Rendazo.DalraNex.Services.BaseClasses {
    public static class GridSortHelper {
        public static ICollectionView GetCollectionView(ICollectionView collectionView, IEnumerable<IRendazoGridColumnSetting> settingsColumns) {
            if (collectionView == null) {
                return null;
            }
            
            // A negative SortIndex marks an unsorted column. For indices 2, -1 and 0, only the
            // columns with 0 and then 2 become sort keys, in that order.
            var spaltenMitSortIndex = settingsColumns.Where(i => i.SortIndex >= 0).OrderBy(i => i.SortIndex);
            var liste = spaltenMitSortIndex.ToList();
            foreach (var col in liste) {
                var direction = col.SortOrder == DevExpress.Data.ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                collectionView.SortDescriptions.Add(new SortDescription(col.PropertyName, direction));
            }
            return collectionView;
        }

        public static IEnumerable<T> SortSet<T>(IEnumerable<IRendazoGridColumnSetting> columns, IEnumerable<T> liste) {
            string sortingString = MakeSortString(columns);
            if (String.IsNullOrEmpty(sortingString)) {
                return liste;
            }
            // The ordering is a Dynamic LINQ query over the in-memory sequence and is evaluated
            // lazily when the result is enumerated.
            return liste.AsQueryable().OrderBy(sortingString);
        }

        public static string MakeSortString(IEnumerable<IRendazoGridColumnSetting> columns) {
            var liste = columns.Where(c => c.SortIndex >= 0).OrderBy(c => c.SortIndex).ToList();
            if (liste.Count == 0) {
                // Null rather than an empty string means nothing to sort; SortSet checks for this
                // and returns the list unchanged.
                return null;
            }
            var sb = new StringBuilder();
            string komma = "";
            foreach (var col in liste) {
                // Only Descending gives DESC, as in GetCollectionView, e.g. "Datum, Betrag DESC".
                sb.Append(komma + col.PropertyName + (col.SortOrder == DevExpress.Data.ColumnSortOrder.Descending ? " DESC" : ""));
                komma = ", ";
            }
            return sb.ToString();
        }
    }
}
