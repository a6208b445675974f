/*
 * Exposes a view's docking layout manager, its main and details panels, its property grid and its
 * view model.
 */
using DevExpress.Xpf.Docking;
using Rendazo.DalraNex.Services.Interface;
using Rendazo.UI.Controls;

namespace Rendazo.DalraNex.Services
{
    public interface IDockablePropertyGridView
    {
        LayoutPanel Details { get; }

        LayoutPanel MainContent { get; }

        DockLayoutManager LayoutManager { get; }

        IDockablePropertyGridViewModel ViewModel { get; }

        RendazoPropertyGridControl PropertyGrid { get; }
    }
}
