// Stand-in for the maker's general library Rendazo.Utils (progress part), which cannot be had: the event
// arguments that announce the number of progress steps.
using System;

namespace Rendazo.Utils.Classes
{
    public class MaxProgressEventArgs : EventArgs
    {
        public int Max { get; set; }
    }
}
