using System;
using System.Collections.Generic;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The tax-preview module of the program, handed in by the host.</summary>
    public interface ISteuervorschauExtern
    {
        bool Enabled { get; }

        IEnumerable<ISteuervorschauExternData> Jahre { get; }

        /// <summary>Computes the given tax year; it then raises <see cref="DataChangedForExtern"/>.</summary>
        void Calculate(int jahr, bool imHintergrund);

        event EventHandler<SteuervorschauExternDataEventArgs> DataChangedForExtern;

        /// <summary>The id of the current tax year.</summary>
        int GetCurrentSteuerjahr();
    }
}
