/*
 * Keeps a docked details panel that holds a property grid in step with its view model: docking
 * side, visibility and size. Init wires the handlers, docks the panel beside the main content on
 * the stored side and applies the stored size. SetDetailsSize turns the view model's
 * PropertyGridWidth or PropertyGridHeight into star proportions via Calc, while resize and docking
 * events write back into the view model. Every method reads _view, so Init must run first.
 */
using System;
using System.Windows;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.Extensions;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Base;
using DevExpress.Xpf.Layout.Core;

namespace Rendazo.DalraNex.Services
{
    public class DockablePropertyGridManager
    {
        private IDockablePropertyGridView _view;

        public void Init(IDockablePropertyGridView view)
        {
            _view = view;

            _view.LayoutManager.DockItemEndDocking += OnLayoutManager_DockItemEndDocking;
            _view.ViewModel.PropertyGridVisibleChanged += OnViewModel_PropertyGridVisibleChanged;

            this.InitDockingManager();
            _view.Details.SizeChanged += this.OnDetailsSizeChanged;
        }

        private void OnDetailsSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // A previous size of zero marks the panel's first real layout, so the stored size
                // is applied rather than overwritten.
                if (e.PreviousSize.Width.EqualsWithDelta(0) && e.PreviousSize.Height.EqualsWithDelta(0))
                {
                    SetDetailsSize();
                }
                else
                {
                    // Only the dimension along the docking axis is stored: width for Left or
                    // Right, height for Top or Bottom. Calc later reads the stored value as a
                    // fraction if it is at most 1, and as pixels otherwise.
                    if (e.WidthChanged && (_view.ViewModel.DetailDockSide == Rendazo.UI.Controls.DockStates.Left || _view.ViewModel.DetailDockSide == Rendazo.UI.Controls.DockStates.Right))
                    {
                        _view.ViewModel.PropertyGridWidth = _view.Details.ItemWidth.Value;
                    }
                    else if (e.HeightChanged && (_view.ViewModel.DetailDockSide == Rendazo.UI.Controls.DockStates.Bottom || _view.ViewModel.DetailDockSide == Rendazo.UI.Controls.DockStates.Top))
                    {
                        _view.ViewModel.PropertyGridHeight = _view.Details.ItemHeight.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so they do not leave the event handler.
                DefaultLogging.Log(ex);
            }
        }

        private void OnViewModel_PropertyGridVisibleChanged(object sender, PropertyGridVisibleEventArgs e)
        {
            _view.ViewModel.DetailsVisibility = e.IsVisible;
            // Hidden uses Collapsed, so the panel takes no space in the layout.
            _view.Details.Visibility = _view.ViewModel.DetailsVisibility ? Visibility.Visible : Visibility.Collapsed;

            if (e.IsVisible && e.FocusFirstElement)
            {
                _view.PropertyGrid.FocusFirstProperty();
            }
            SetDetailsSize();
        }

        private void InitDockingManager()
        {
            _view.Details.Visibility = _view.ViewModel.DetailsVisibility ? Visibility.Visible : Visibility.Collapsed;
            DockDetails();
            SetPropertyGridLayout(_view.ViewModel.DetailDockSide);
        }

        private void DockDetails()
        {
            // Any DockStates value other than Top, Bottom or Left docks to the right.
            switch (_view.ViewModel.DetailDockSide)
            {
                case UI.Controls.DockStates.Top:
                    _view.LayoutManager.DockController.Dock(_view.Details, _view.MainContent, DockType.Top);
                    break;
                case UI.Controls.DockStates.Bottom:
                    _view.LayoutManager.DockController.Dock(_view.Details, _view.MainContent, DockType.Bottom);
                    break;
                case UI.Controls.DockStates.Left:
                    _view.LayoutManager.DockController.Dock(_view.Details, _view.MainContent, DockType.Left);
                    break;
                default:
                    _view.LayoutManager.DockController.Dock(_view.Details, _view.MainContent, DockType.Right);
                    break;
            }

            SetDetailsSize();
        }

        private void SetPropertyGridLayout(UI.Controls.DockStates states)
        {
            // Tabs are on only for Top or Bottom docking.
            _view.PropertyGrid.TabsActive = states == UI.Controls.DockStates.Top || states == UI.Controls.DockStates.Bottom;
        }

        private void SetDetailsSize()
        {
            switch (_view.ViewModel.DetailDockSide)
            {
                case UI.Controls.DockStates.Top:
                case UI.Controls.DockStates.Bottom:
                    {
                        // Sizing waits until the layout manager has a height, since Calc divides
                        // by it; the SizeChanged handler applies it later.
                        if (_view.LayoutManager.ActualHeight.EqualsWithDelta(0))
                        {
                            return;
                        }

                        var propGridSize = Calc(_view.ViewModel.PropertyGridHeight, _view.LayoutManager.ActualHeight);

                        // Both star values sum to 1. For example, a stored 0.3 gives details 0.3*
                        // and main content 0.7*.
                        _view.Details.ItemHeight = new GridLength(propGridSize, GridUnitType.Star);
                        _view.Details.MinHeight = 80;
                        _view.MainContent.ItemHeight = new GridLength(1 - propGridSize, GridUnitType.Star);
                    }
                    break;
                default:
                    {
                        if (_view.LayoutManager.ActualWidth.EqualsWithDelta(0))
                        {
                            return;
                        }
                        var propGridSize = Calc(_view.ViewModel.PropertyGridWidth, _view.LayoutManager.ActualWidth);

                        _view.Details.ItemWidth = new GridLength(propGridSize, GridUnitType.Star);
                        _view.Details.MinWidth = 80;
                        _view.MainContent.ItemWidth = new GridLength(1 - propGridSize, GridUnitType.Star);
                    }
                    break;
            }
        }

        /// <summary>
        /// Values up to 1 count as fractions. Larger values count as pixels: 300 of 1200 gives
        /// 0.25, but 1500 of 1200 gives 1.25 and falls back to 0.25.
        /// </summary>
        private double Calc(double propGridValue, double layoutMgrValue)
        {
            var propGridSize = propGridValue;
            if (propGridSize > 1)
            {
                propGridSize /= layoutMgrValue;
            }
            if (propGridSize > 1)
            {
                propGridSize = 0.25;
            }
            return propGridSize;
        }

        private void OnLayoutManager_DockItemEndDocking(object sender, DockItemDockingEventArgs e)
        {
            // Any DockType other than Top, Bottom or Left is recorded as Right.
            switch (e.DockType)
            {
                case DockType.Top:
                    _view.ViewModel.DetailDockSide = Rendazo.UI.Controls.DockStates.Top;
                    break;
                case DockType.Bottom:
                    _view.ViewModel.DetailDockSide = Rendazo.UI.Controls.DockStates.Bottom;
                    break;
                case DockType.Left:
                    _view.ViewModel.DetailDockSide = Rendazo.UI.Controls.DockStates.Left;
                    break;
                default:
                    _view.ViewModel.DetailDockSide = Rendazo.UI.Controls.DockStates.Right;
                    break;
            }
            // Size and tabs are reapplied because the sized axis changes with the side.
            SetDetailsSize();
            SetPropertyGridLayout(_view.ViewModel.DetailDockSide);
        }
    }
}
