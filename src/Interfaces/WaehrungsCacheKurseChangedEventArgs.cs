/*
 * Reports a change of exchange rates in an IWaehrungsCache. The handler gets the cache typed as
 * IWaehrungsCache, Action tells whether rates were added, deleted or changed, and Kurse holds the
 * rates affected.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Interfaces
{
    public delegate void WaehrungsCacheKurseChangedEventHandler(IWaehrungsCache sender, WaehrungsCacheKurseChangedEventArgs e);

    public class WaehrungsCacheKurseChangedEventArgs : EventArgs
    {
        public WaehrungsCacheKurseChangedEventArgs(KursAction action, IEnumerable<WaehrungKur> kurse)
        {
            Action = action;
            Kurse = kurse;
        }

        public KursAction Action { get; }

        public IEnumerable<WaehrungKur> Kurse { get; }
    }
}
