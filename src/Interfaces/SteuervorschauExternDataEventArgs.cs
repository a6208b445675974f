/*
 * Carries no data; it is the bare event argument of DataChangedForExtern.
 */
using System;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public class SteuervorschauExternDataEventArgs : EventArgs
    {
    }
}
