/*
 * Models one node of a tree of customizable display items whose visibility, expansion, order,
 * width and selection raise property-change notifications for binding. Children builds the tree.
 * VisibleChildren and NotVisibleChildren split it into two filtered views, and a branch stays in a
 * view while some leaf below it belongs there, so a partly visible group shows on both sides.
 * SetTempValues snapshots visibility and display index over the whole subtree, and ResetTempValues
 * rolls them back. It must run first, or the rollback uses the defaults false and 0.
 */
using System.Collections.Generic;
using System.Linq;
using Rendazo.Utils.Classes.BaseClasses;

namespace Rendazo.DalraNex.Services.BaseClasses
{
    /// <summary>
    /// Basis für DataGridColums und LayoutItems
    /// </summary>
    public class CustomizableBaseItem : NotifyPropertyChanged
    {

        public CustomizableBaseItem()
        {

        }

        /// <summary>
        /// Only stores the flag; nothing in this class branches on IsTemp.
        /// </summary>
        public CustomizableBaseItem(bool isTemp)
        {
            this.IsTemp = isTemp;
        }

        /// <summary>
        /// Sichtbarkeit
        /// </summary>
        private bool _isVisible;
        public virtual bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Notifies only on an actual change, so repeated writes from ResetTempValues or
                // from bindings cause no extra updates.
                if (value != _isVisible)
                {
                    _isVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _isEnable = true;
        /// <summary>
        /// Unlike the neighbouring properties, this setter notifies on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ausklappzustand
        /// </summary>
        private bool _isExpanded;
        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reihenfolge in der ListBox
        /// </summary>
        private int _displayIndex;
        public virtual int DisplayIndex
        {
            get { return _displayIndex; }
            set
            {
                if (value != _displayIndex)
                {
                    _displayIndex = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Breite
        /// </summary>
        public virtual double Width { get; set; }

        /// <summary>
        /// Internname
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Anzeigebezeichnung
        /// </summary>
        private string _displayHeader;
        /// <summary>
        /// Falls back to Header when no display name was set or it was set to an empty string; with
        /// Header "Name" and no display name, this returns "Name".
        /// </summary>
        public string DisplayHeader
        {
            get
            {
                if (string.IsNullOrEmpty(_displayHeader))
                {
                    return Header;
                }
                return _displayHeader;
            }
            set 
            {
                _displayHeader = value;
                OnPropertyChanged();
            }

        }

        /// <summary>
        /// In der Liste ausgewhlt
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Besides IsSelected, the two derived flags are notified because they combine
                // selection with visibility, so lists bound to either view refresh their check
                // state.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                    OnPropertyChanged("VisibleIsSelected");
                    OnPropertyChanged("NotVisibleIsSelected");
                }
            }
        }

        public bool NotVisibleIsSelected
        {
            get { return IsSelected && !IsVisible; }
            // Writes through only while the item is hidden; on a visible item the assignment is
            // ignored, so a selection from the hidden list cannot select a visible item.
            set { if (!IsVisible) { IsSelected = value; } }
        }

        public bool VisibleIsSelected
        {
            get { return IsSelected && IsVisible; }
            // Mirror of NotVisibleIsSelected: only a visible item takes the new selection, and on
            // a hidden one the assignment is dropped.
            set { if (IsVisible) { IsSelected = value; } }
        }

        #region Children
        private List<CustomizableBaseItem> _children;
        public List<CustomizableBaseItem> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                // IsFeatureAvailable becomes true if any child has it, so flags false and true
                // give true and all false give false; a null or empty list leaves the current
                // value as it is.
                if (value != null && value.Any())
                {
                    IsFeatureAvailable = value.Any(c => c.IsFeatureAvailable);
                }
                OnPropertyChanged();
                // The two filtered lists are computed from Children, so they are notified whenever
                // the list is replaced.
                OnPropertyChanged("VisibleChildren");
                OnPropertyChanged("NotVisibleChildren");
            }
        }

        public IEnumerable<CustomizableBaseItem> VisibleChildren
        {
            get
            {
                var children = Children;
                if (children == null)
                {
                    return null;
                }

                // Keeps a child that is visible itself or has a visible leaf below it; returns
                // null rather than an empty sequence when Children is null, and the lazy Where
                // reflects state at enumeration time.
                return children.Where(i => i.IsVisible || i.HasVisibleChildren);
            }
        }

        public IEnumerable<CustomizableBaseItem> NotVisibleChildren
        {
            get
            {
                var children = Children;
                if (children == null)
                {
                    return null;
                }

                // Keeps a child that is hidden itself or has a hidden leaf below it, so a group
                // can appear here and in VisibleChildren at once.
                return children.Where(i => !i.IsVisible || i.HasNotVisibleChildren);
            }
        }
        #endregion -- Children


        private CustomizableBaseItem _parentItem;
        public CustomizableBaseItem ParentItem
        {
            get { return _parentItem; }
            set
            {
                _parentItem = value;
                OnPropertyChanged();
            }
        }


        public CustomizableBaseItem VisibleItemsParentItem { get; set; }

        public CustomizableBaseItem SourceItem { get; set; }

        private bool _isFeatureAvailable = true;
        public bool IsFeatureAvailable
        {
            get { return _isFeatureAvailable; }
            set
            {
                _isFeatureAvailable = value;
                OnPropertyChanged();
            }
        }

        public bool IsTemp { get; set; }

        public bool TempIsVisible { get; set; }
        public int TempDisplayIndex { get; set; }

        /// <summary>
        /// Recurses depth-first over every child, so calling it on the root snapshots the whole
        /// tree.
        /// </summary>
        public virtual void SetTempValues()
        {
            this.TempIsVisible = this.IsVisible;
            this.TempDisplayIndex = this.DisplayIndex;
            if (Children != null)
            {
                foreach (var item in Children)
                {
                    item.SetTempValues();
                }
            }
        }

        public virtual void ResetTempValues()
        {
            // Visibility is written back only when it differs. An item that becomes visible again
            // makes its whole ParentItem chain visible, so it cannot end up under a hidden parent.
            if (IsVisible != TempIsVisible)
            {
                IsVisible = TempIsVisible;
                if (IsVisible)
                {
                    var par = ParentItem;
                    while (par != null)
                    {
                        par.IsVisible = true;
                        par = par.ParentItem;
                    }
                }
            }
            // Restored unconditionally; the setter's equality guard keeps an unchanged index from
            // notifying.
            DisplayIndex = TempDisplayIndex;

            if (Children != null)
            {
                foreach (var item in Children)
                {
                    item.ResetTempValues();
                }
            }
        }

        /// <summary>
        /// A child that has children counts only through its descendants, and its own IsVisible is
        /// ignored, so leaves decide. A hidden group holding one visible leaf makes this true.
        /// </summary>
        public virtual bool HasVisibleChildren
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (var child in Children)
                {
                    if (child.HasChildren)
                    {
                        if (child.HasVisibleChildren)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (child.IsVisible)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Mirror of HasVisibleChildren: a hidden leaf anywhere below makes this true, even under
        /// visible groups.
        /// </summary>
        public virtual bool HasNotVisibleChildren
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (var child in Children)
                {
                    if (child.HasChildren)
                    {
                        if (child.HasNotVisibleChildren)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (!child.IsVisible)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public virtual bool HasChildren
        {
            get
            {
              // An empty list counts as no children, so such an item is treated as a leaf by
              // HasVisibleChildren and HasNotVisibleChildren.
              return Children != null && Children.Any();
            }
        }
    }
}
