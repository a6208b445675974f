using System;

namespace Rendazo.DalraNex.Services.Interfaces
{
    /// <summary>The result of one tax year of the tax preview.</summary>
    public interface ISteuervorschauExternData
    {
        int Jahr { get; }

        bool PrognoseAktiv { get; }

        DateTime PrognoseDatum { get; }

        /// <summary>The account the result is booked on; 0 for none.</summary>
        int KontoId { get; }

        /// <summary>A refund is positive, a payment negative.</summary>
        decimal Ergebnis { get; }

        string ErgebnisText { get; }

        bool NichtBerechnet { get; }
    }
}
