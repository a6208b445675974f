/*
 * Signals that the forecast rows of one PrognoseBuchungType have changed.
 */
using Rendazo.DalraNex.Services.Base.Enums;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    public delegate void PrognoseDataChanged(object sender, PrognoseBuchungType prognoseBuchungType);
}
