/*
 * Provides a base view model that connects Prism commands, activation state, file events and a
 * queue of deferred actions. Constructors bind the Save and Cancel commands to overridable hooks,
 * subscribe to the class's own IsActiveChanged event, and hook file events when the file access is
 * already open. Callers queue work with StoreAction. Each time IsActive turns true, the queued
 * work runs at Background priority through the DispatcherManager. Dispose detaches the handlers
 * and empties both the queue and the dispatcher, so no stored action runs after disposal.
 */
namespace Rendazo.DalraNex.Services.BaseClasses
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Rendazo.ApplicationModel.Contracts;
    using Rendazo.ApplicationModel.Contracts.WPF.ViewService;
    using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
    using Rendazo.DalraNex.Services.Base.Settings;
    using Rendazo.DalraNex.Services.FileAccess;
    using Rendazo.Utils.Classes.BaseClasses;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Unity;

    using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
    using System.Collections.Concurrent;
    using Rendazo.Utils.Classes;
    #endregion

    public  class ViewModelBase : NotifyPropertyChanged, IDisposable, IActiveAware, IModuleApplicationViewModel, IInitManager, IValidation
    {
        #region Fields

        private bool _isActive;

        private bool _isInit;
        #endregion
        public DispatcherManager DispatcherManager { get; }

        #region Constructors and Destructors


        /// <summary>
        /// The activation handler is attached here, so every constructor chain gets it. If it is
        /// detached, stored actions never run.
        /// </summary>
        protected ViewModelBase()
        {
            this.SaveCommand = new DelegateCommand<object>(this.Save_Execute, this.Save_CanExecute);
            this.CancelCommand = new DelegateCommand<object>(this.Cancel_Execute, this.Cancel_CanExecute);
            this.IsActiveChanged += this.OnIsActiveChangedImpl;
            this.DispatcherManager = new DispatcherManager();
        }

        public ViewModelBase(string moduleApplicationName)
            : this()
        {
            this.ModuleApplicationName = moduleApplicationName;
        }

        /// <summary>
        /// The container must not be null, because Resolve is called on it directly. The file event
        /// hook is attached only if the file is already open when the object is built.
        /// </summary>
        public ViewModelBase(IUnityContainer container, string moduleApplicationName, IFileAccess fileAccess)
            : this(moduleApplicationName)
        {
            this.Container = container;
            this.EventAggregator = container.Resolve<IEventAggregator>();
            this.FileAccess = fileAccess;

            if (this.FileAccess.IsOpen)
            {
                // Register is virtual, so an override runs before the derived constructor body has
                // set any of its own fields.
                this.RegisterIntern();
            }
        }
        
        public ViewModelBase(IUnityContainer container, string moduleApplicationName)
             : this(container)
            
        {
            this.ModuleApplicationName = moduleApplicationName;
        }

        

        /// <summary>
        /// A null container is accepted. In that case EventAggregator and FileAccess stay null and
        /// Register is not called from here.
        /// </summary>
        public ViewModelBase(IUnityContainer container)
            : this()
        {
            this.Container = container;
            if (this.Container != null)
            {
                this.EventAggregator = container.Resolve<IEventAggregator>();
                this.FileAccess = container.Resolve<IFileAccess>();
                if (this.FileAccess.IsOpen)
                {
                    this.RegisterIntern();
                }
            }
        }

        #endregion

        #region Properties

        public DelegateCommand<object> SaveCommand { get; set; }

        public DelegateCommand<object> CancelCommand { get; set; }

        /// <summary>
        /// Every read returns the current DataProviderContainer.DefaultUnitOfWork, so all instances
        /// share the same unit of work.
        /// </summary>
        public IUnitOfWork UnitOfWork
        {
            get
            {
                return DataProviderContainer.DefaultUnitOfWork;
            }
        }

        public IUnityContainer Container { get; set; }

        public IFileAccess FileAccess { get; protected set; }

        public IEventAggregator EventAggregator { get; set; }

        #endregion

        public void BeginExecute(System.Action action, DispatcherPriority priority)
        {
            this.DispatcherManager.BeginExecute(action, priority, true);
        }

        public void BeginExecute(Action<object> action, object args, DispatcherPriority priority)
        {
            this.DispatcherManager.BeginExecute(action, args, priority, true);
        }

        /// <summary>
        /// Derived classes call this to make bound controls query Save_CanExecute or
        /// Cancel_CanExecute again. A null command is ignored.
        /// </summary>
        public void RaiseCanExecute(DelegateCommandBase command)
        {
            if (command != null)
            {
                command.RaiseCanExecuteChanged();
            }
        }

        private readonly ConcurrentQueue<StoreActionInfo> _actionSet = new ConcurrentQueue<StoreActionInfo>();

        /// <summary>
        /// With replace set, an existing entry counts as the same action when its delegate's method
        /// name matches, whatever its target or parameters. For example, queue [Load1, Save] plus a
        /// new Load2 with replace becomes [Save, Load2]. Only the first match is removed, and the
        /// new entry always goes to the end.
        /// </summary>
        protected void StoreAction(StoreActionInfo actionInfo, bool replace)
        {

            if (replace)
            {
                var act = this._actionSet.FirstOrDefault(a => a.Delegate.Method.Name == actionInfo.Delegate.Method.Name);
                if (act != null)
                {
                    // Takes out only the matching action; the others keep their order.
                    var rest = new List<StoreActionInfo>();
                    while (this._actionSet.TryDequeue(out var queued))
                    {
                        if (queued != act)
                        {
                            rest.Add(queued);
                        }
                    }
                    rest.ForEach(this._actionSet.Enqueue);
                }
            }


            this._actionSet.Enqueue(actionInfo);
        }

        /// <summary>
        /// Activation only schedules the queued work, and deactivation schedules nothing.
        /// OnIsActiveChanged runs for both transitions, and on activation it runs before the stored
        /// actions do.
        /// </summary>
        private void OnIsActiveChangedImpl(object sender, EventArgs e)
        {
            if (this.IsActive)
            {
                this.DispatcherManager.BeginExecute(this.ExecuteStoredActions, DispatcherPriority.Background, true);

            }

            this.OnIsActiveChanged(sender, e);
        }

        /// <summary>
        /// Runs every queued action when the screen becomes active. BeforeExecuteStoredActions and
        /// AfterExecuteStoredActions bracket the run, and the finally block makes sure the After
        /// hook runs even if an action throws. A throwing action also skips the removal below, so the
        /// queue is kept and runs again on the next activation.
        /// </summary>
        private void ExecuteStoredActions()
        {
            try
            {
                // Because this call is inside the try, AfterExecuteStoredActions still runs if
                // BeforeExecuteStoredActions throws.
                this.BeforeExecuteStoredActions();

                // The snapshot fixes the set of actions to run. Anything queued during the loop is
                // appended after the snapshot's entries and waits for the next activation.
                var actionList = this._actionSet.ToList();
                if (actionList.Any())
                {
                    foreach (var action in actionList)
                    {
                        if (action.Parameters == null)
                        {
                            action.Delegate.DynamicInvoke();
                        }
                        else
                        {
                            action.Delegate.DynamicInvoke(action.Parameters);
                        }
                    }

                    // Takes out only the actions that ran; one stored meanwhile stays queued.
                    while (this._actionSet.TryPeek(out var first) && actionList.Contains(first))
                    {
                        this._actionSet.TryDequeue(out first);
                    }
                }
            }
            finally
            {
                this.AfterExecuteStoredActions();
            }
        }

        /// <summary>
        /// Drains the queue one item at a time, because ConcurrentQueue is emptied here by
        /// dequeuing until it is empty.
        /// </summary>
        private void ClearActionSet()
        {
            StoreActionInfo actionInfo;
            while (this._actionSet.TryDequeue(out actionInfo))
            {}
            
        }
        private void RegisterIntern()
        {
            this.Register();
        }

        #region Methods

        protected virtual bool Save_CanExecute(object arg)
        {
            return true;
        }

        protected virtual void Save_Execute(object obj)
        {
        }

        protected virtual bool Cancel_CanExecute(object arg)
        {
            return true;
        }

        protected virtual void Cancel_Execute(object obj)
        {
        }

        protected virtual void OnFileEventChanged(object sender, FileEventArgs e)
        {
        }

        protected virtual void OnIsActiveChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Overrides that keep the file subscription should call the base method, because
        /// Unregister removes this same handler.
        /// </summary>
        protected virtual void Register()
        {
            if (this.FileAccess != null)
            {
                this.FileAccess.FileEvent += this.OnFileEventChanged;
            }
        }

        /// <summary>
        /// Also detaches the activation handler, so after Unregister a later IsActive change no
        /// longer runs stored actions.
        /// </summary>
        protected virtual void Unregister()
        {
            if (this.FileAccess != null)
            {
                this.FileAccess.FileEvent -= this.OnFileEventChanged;
            }

            this.IsActiveChanged -= this.OnIsActiveChangedImpl;

        }

        public virtual void BeforeExecuteStoredActions()
        {

        }

        public virtual void AfterExecuteStoredActions()
        {

        }
        #endregion

        #region Dispose

        ~ViewModelBase()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Only an explicit Dispose does cleanup. The finalizer path passes false, so it touches no
        /// handlers, queue or dispatcher.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Unregister();
                this.ClearActionSet();
                this.DispatcherManager.Clear();
            }
        }

        #endregion
        public virtual bool IsActive
        {
            get
            {
                return this._isActive;
            }

            set
            {
                // Assigning the current value raises nothing, so IsActiveChanged fires only on a
                // real transition.
                if (this._isActive == value)
                {
                    return;
                }

                this._isActive = value;
                this.CallIsActiveChanged();
            }
        }

        protected virtual void CallIsActiveChanged()
        {
            // Invokes the delegate that _weakIsActiveChanged currently exposes, and does nothing
            // when that is null.
            this._weakIsActiveChanged.Target?.Invoke(this, EventArgs.Empty);
        }

        private readonly RendazoWeakDelegate<EventHandler> _weakIsActiveChanged =
            new RendazoWeakDelegate<EventHandler>();

        /// <summary>
        /// Subscriptions are kept in _weakIsActiveChanged rather than in a normal event field, so
        /// adding and removing go through that object.
        /// </summary>
        public event EventHandler IsActiveChanged
        {
            add
            {
                this._weakIsActiveChanged.Add(value); 
            }
            remove
            {
                this._weakIsActiveChanged.Remove(value);
            }
           
        }
        public virtual void DoBeforeLoad()
        {
        }

        /// <summary>
        /// An override that does not call the base method leaves IsInit false and never raises
        /// InitComplete. The property change is raised before the event.
        /// </summary>
        public virtual void DoAfterLoad()
        {
            IsInit = true;
            this.RaiseInitCompleteEvent();
        }

        private void RaiseInitCompleteEvent()
        {
            InitComplete?.Invoke(this, new EventArgs());
        }

        public bool IsInit
        {
            get { return this._isInit; }
            // The setter is private, and only DoAfterLoad sets it to true. Nothing here sets it
            // back to false.
            private set
            {
                this._isInit = value;
                OnPropertyChanged(null, nameof(IsInit));
            }
        }

        public event EventHandler<EventArgs> InitComplete;

        public string ModuleApplicationName { get; set; }

        /// <summary>
        /// The default accepts every reason, and derived classes override this to report failed
        /// validation.
        /// </summary>
        public virtual bool Validate(ValidationReason reason)
        {
            return true;
        }
    }
}
