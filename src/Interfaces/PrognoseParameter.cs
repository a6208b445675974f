using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>What a forecast is asked for.</summary>
    public class PrognoseParameter
    {
        /// <summary>The selected accounts; during a run also the other active accounts.</summary>
        public IList<IPrognoseKonto> Konten { get; set; } = new List<IPrognoseKonto>();

        /// <summary>The accounts of the current run.</summary>
        public IList<IPrognoseKonto> AktiveKonten => Konten;

        public DateTime EndDate { get; set; }

        /// <summary>The requested kinds, in the order the workers run.</summary>
        public IEnumerable<PrognoseBuchungType> PrognoseBuchungTypes { get; set; } = new List<PrognoseBuchungType>();

        public PrognoseBudgetsArt PrognoseBudgetArt { get; set; }

        public bool AllowCreateParents { get; set; }
    }
}
