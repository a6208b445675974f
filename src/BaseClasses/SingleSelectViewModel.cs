/*
 * Holds one selected entity for a view model. Only when the reference changes does it notify
 * bindings and then call SelectedEntityChanged with the old and new values, after the new value is
 * already stored.
 */
using Rendazo.DalraNex.Services.BaseClasses;
using Unity;

namespace Rendazo.DalraNex.Services.BaseClasses
{
    public class SingleSelectViewModel<T> : ViewModelBase where T : class
    {
        private T _selectedEntity;

        public virtual T SelectedEntity
        {
            get { return _selectedEntity; }
            set
            {
                // Since T is constrained only to class, != compares references, so an equal but
                // distinct instance still counts as a change.
                if (_selectedEntity != value)
                {
                    var oldValue = _selectedEntity;
                    _selectedEntity = value;
                    OnPropertyChanged();

                    SelectedEntityChanged(oldValue, _selectedEntity);
                }
            }
        }

        protected virtual void SelectedEntityChanged(T oldValue, T newValue)
        {
        }


        public SingleSelectViewModel() : base() { }

        public SingleSelectViewModel(IUnityContainer container, string moduleApplicationName) : base(container, moduleApplicationName)
        {
        }


    }

}
