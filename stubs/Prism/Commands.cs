// Stand-in for Prism 4 (Microsoft.Practices.Prism.Commands, Microsoft.Practices.Prism.IActiveAware), which is not
// served as a package here: the command types the services layer uses, with the members it calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Microsoft.Practices.Prism
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>
    /// Unlike Prism's DelegateCommandBase, this class does not implement IActiveAware, and
    /// CanExecuteChanged holds its handlers by strong reference, where Prism keeps them weakly.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        protected DelegateCommandBase(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? (o => true);
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
            : base(o => executeMethod((T)o), o => canExecuteMethod == null || canExecuteMethod((T)o))
        {
        }
    }

    /// <summary>Runs all registered child commands; it can run when every child can.</summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get
            {
                lock (_commands)
                {
                    return _commands.ToList();
                }
            }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            lock (_commands)
            {
                // A command that is already registered is ignored here. Prism throws
                // InvalidOperationException for it, and throws ArgumentException when a composite
                // is registered in itself, which this stub does not check.
                if (_commands.Contains(command))
                {
                    return;
                }
                _commands.Add(command);
            }
            command.CanExecuteChanged += OnChildCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            lock (_commands)
            {
                if (!_commands.Remove(command))
                {
                    return;
                }
            }
            command.CanExecuteChanged -= OnChildCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = RegisteredCommands;
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in RegisteredCommands)
            {
                command.Execute(parameter);
            }
        }

        protected virtual void OnCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        private void OnChildCanExecuteChanged(object sender, EventArgs e) => OnCanExecuteChanged();
    }
}
