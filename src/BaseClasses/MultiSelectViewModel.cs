/*
 * Holds a view model's multi-selection in SelectedEntities. Each of the four constructors creates
 * that collection and then subscribes OnSelectedEntitiesChanged to its CollectionChanged event
 * through RegisterEventsIntern. Derived view models react to adds, removes and resets by
 * overriding that method, which does nothing here. The property has no setter, so the subscribed
 * instance is the one the whole lifetime works with.
 */
using System.ComponentModel;
using Rendazo.DalraNex.Services.FileAccess;
using Unity;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Rendazo.DalraNex.Services.BaseClasses {
    /// <summary>ViewModel das mehrere Einträge auswerten kann.</summary>
    /// <typeparam name="T">Art der Einträge.</typeparam>
    public class MultiSelectViewModel<T> : ViewModelBase  where 
        T : class {

        /// <summary>Liste mit den selektierten Einträgen.</summary>
        public ObservableCollection<T> SelectedEntities { get; }

        /// <summary>CTor.</summary>
        /// <param name="container">Container.</param>
        /// <param name="moduleApplicationName">Modulapplikationsname.</param>
        /// <param name="fileAccess">Dateizugriffsmodul.</param>
        public MultiSelectViewModel(IUnityContainer container, string moduleApplicationName, IFileAccess fileAccess)
            : base(container, moduleApplicationName, fileAccess) {
            // The collection must exist before RegisterEventsIntern runs, because the handler is
            // attached to this very instance.
            SelectedEntities = new ObservableCollection<T>();
            RegisterEventsIntern();
        }

        /// <summary>CTor.</summary>
        /// <param name="container">Container.</param>
        /// <param name="moduleApplicationName">Modulapplikationsname.</param>
        public MultiSelectViewModel(IUnityContainer container, string moduleApplicationName)
            : base(container, moduleApplicationName) {
            SelectedEntities = new ObservableCollection<T>();
            RegisterEventsIntern();
        }

        /// <summary>CTor.</summary>
        /// <param name="moduleApplicationName">Modulapplikationsname.</param>
        public MultiSelectViewModel(string moduleApplicationName)
            : base(moduleApplicationName) {
            SelectedEntities = new ObservableCollection<T>();
            RegisterEventsIntern();
        }

        /// <summary>
        /// This is the only place the handler is attached. A new constructor that skips it leaves
        /// OnSelectedEntitiesChanged silent.
        /// </summary>
        private void RegisterEventsIntern() {
            SelectedEntities.CollectionChanged += OnSelectedEntitiesChanged;
        }

        /// <summary>CTor.</summary>
        public MultiSelectViewModel() {
            // The base class's parameterless constructor runs implicitly before this line.
            SelectedEntities = new ObservableCollection<T>();
            RegisterEventsIntern();
        }

        /// <summary>Behandlung notwendiger Aufgaben wenn sich die selektierten Einträge geändert haben.</summary>
        protected virtual void OnSelectedEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            
        }
    }
}
