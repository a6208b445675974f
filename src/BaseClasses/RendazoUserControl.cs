/*
 * Gives a WPF user control a dispose pass that walks its logical tree and disposes each nested
 * control of the same base type, logging any exception instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Rendazo.Utils.Classes;
using Rendazo.DalraNex.Services.Base;

namespace Rendazo.DalraNex.Services.BaseClasses
{
    public class RendazoUserControl : UserControl,IDisposable
    {
        public bool Disposed { get; private set; }

        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed & disposing)
            {
                // Set before the children are walked, so a repeated or re-entrant call does no
                // work.
                Disposed = true;
                DisposeDependentUserControls();
            }
        }
        
        private void DisposeDependentUserControls()
        {
            try
            {
                var dependentControls = new List<RendazoUserControl>();
                RendazoWpfTreeHelper.FindLogicalChilds<RendazoUserControl>(dependentControls, this, null);
                foreach (var dependentControl in dependentControls)
                {
                    // Skips the control itself in case the search returns the root.
                    if (!dependentControl.Equals(this))
                        dependentControl.Dispose();
                }
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
            }
        }

        ~RendazoUserControl()
        {
            // With false nothing is released, since only the explicit path disposes children.
            Dispose(false);
        }
    }
}
