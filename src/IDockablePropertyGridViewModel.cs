/*
 * View-model contract for a details area: visibility, dock side, grid height and width, and edit
 * mode. It also offers a command that hides the details and an event for property-grid visibility
 * changes.
 */
using System;
using Rendazo.UI.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services
{
    public interface IDockablePropertyGridViewModel
    {
        event EventHandler<PropertyGridVisibleEventArgs> PropertyGridVisibleChanged;

        DelegateCommand<object> HideDetailsCommand { get; }
        bool DetailsVisibility { get; set; }

        DockStates DetailDockSide { get; set; }

        double PropertyGridHeight { get; set; }

        double PropertyGridWidth { get; set; }

        bool EditMode { get; set; }
    }
}
