using System;

namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>Which budget and order rows the forecast shows.</summary>
    [Flags]
    public enum PrognoseBudgetsArt
    {
        Faellige = 1,
        Erwartete = 2,
        Geplante = 4
    }
}
