// Stand-in for the maker's general library Rendazo.Utils (WPF tree helper), which cannot be had: walks the logical
// tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Rendazo.Utils.Classes
{
    public static class RendazoWpfTreeHelper
    {
        /// <summary>Adds the root and every logical descendant of type T that the filter (if any) lets through.</summary>
        public static void FindLogicalChilds<T>(List<T> found, DependencyObject root, Func<T, bool> filter) where T : DependencyObject
        {
            if (root is T item && (filter == null || filter(item)))
            {
                found.Add(item);
            }
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                FindLogicalChilds(found, child, filter);
            }
        }
    }
}
