// Stand-in for DevExpress WPF docking (DevExpress.Xpf.Docking, DevExpress.Xpf.Layout.Core) and DevExpress.Data's
// ColumnSortOrder, which are not served here: the types the services layer names, with the members it calls. The
// layout itself is drawn by DevExpress in the host program.
using System;
using System.Windows;

namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None = 0,
        Ascending = 1,
        Descending = 2
    }
}

namespace DevExpress.Xpf.Layout.Core
{
    public enum DockType
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}

namespace DevExpress.Xpf.Docking
{
    using DevExpress.Xpf.Layout.Core;

    public abstract class BaseLayoutItem : FrameworkElement
    {
        public GridLength ItemWidth { get; set; } = new GridLength(1, GridUnitType.Star);

        public GridLength ItemHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class LayoutPanel : BaseLayoutItem
    {
    }

    public class DockController
    {
        /// <summary>Docks the item at the side of the target; the layout is drawn by DevExpress, so nothing is kept here.
        /// DockItemEndDocking is raised only when the user docks an item.</summary>
        public void Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type)
        {
        }
    }

    public class DockLayoutManager : FrameworkElement
    {
        public event EventHandler<Base.DockItemDockingEventArgs> DockItemEndDocking;

        public DockController DockController { get; } = new DockController();
    }
}

namespace DevExpress.Xpf.Docking.Base
{
    using DevExpress.Xpf.Layout.Core;

    public class DockItemDockingEventArgs : EventArgs
    {
        public DockType DockType { get; set; }
    }
}
