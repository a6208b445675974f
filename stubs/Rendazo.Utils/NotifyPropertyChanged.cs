// Stand-in for the maker's general library Rendazo.Utils (BaseClasses part), which cannot be had: the base class
// that raises PropertyChanged.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Rendazo.Utils.Classes.BaseClasses
{
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises PropertyChanged for the given name, else for the calling member.</summary>
        public virtual void OnPropertyChanged(string propertyName = null, [CallerMemberName] string callerName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName ?? callerName));
        }
    }
}
