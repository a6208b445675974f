// Stand-in for the maker's UI library Rendazo.UI.Controls, which cannot be had: the program's menu item, a plain
// WPF menu item here.
using System.Windows.Controls;

namespace Rendazo.UI.Controls
{
    public class RendazoMenuItem : MenuItem
    {
    }
}
