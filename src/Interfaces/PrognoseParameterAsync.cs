using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Rendazo.DalraNex.Services.Interfaces.Prognose
{
    /// <summary>A forecast request whose result goes to a callback, through the dispatcher when one is given.</summary>
    public class PrognoseParameterAsync : PrognoseParameter
    {
        public Dispatcher Dispatcher { get; set; }

        public Action<PrognoseParameterAsync, IEnumerable<IPrognoseBuchung>> PrognoseAsyncFinished { get; set; }
    }
}
