/*
 * Says whether the property grid turns visible and whether its first property then gets focus,
 * which defaults to true.
 */
using System;

namespace Rendazo.DalraNex.Services
{
    public class PropertyGridVisibleEventArgs : EventArgs
    {
        public bool IsVisible { get; set; }
        public bool FocusFirstElement { get; set; } = true;

        public PropertyGridVisibleEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }
}
