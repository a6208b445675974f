// Stand-in for the banking engine LetsTrade (the program's bridge to LT5), which cannot be had: its adapter keeps
// the kernel switches it is given and answers from the contacts given to the LT5 stand-in. No bank is reached.
using System.Collections.Generic;
using LT5Banking.Interface;

namespace Rendazo.DalraNex.LetsTrade.Contracts
{
    public class LetsTradeApp
    {
        private static LetsTradeApp _instance;

        private readonly LetsTradeAdapter _adapter = new LetsTradeAdapter();

        public static LetsTradeApp Instance
        {
            get { return _instance ?? (_instance = new LetsTradeApp()); }
        }

        public LetsTradeAdapter GetAdapter()
        {
            return _adapter;
        }
    }

    public class LetsTradeAdapter
    {
        private readonly Dictionary<string, bool> _features = new Dictionary<string, bool>();

        /// <summary>Switches a feature of the banking kernel on or off.</summary>
        public void SetFeature(string feature, bool enabled)
        {
            lock (_features)
            {
                _features[feature] = enabled;
            }
        }

        /// <summary>The name of the contact's active TAN procedure, or null.</summary>
        public string GetActiveTanMethod(LtContact contact, object account)
        {
            return contact?.ActiveTanMethod;
        }
    }
}
