// Stand-in for the maker's application framework Rendazo.ApplicationModel (commands, module contracts, hint
// manager contract), which cannot be had: the types the services layer names, with the members it calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Rendazo.ApplicationModel
{
    /// <summary>The controller of an active-aware module; the services layer only hands it on.</summary>
    public class ActiveAwareModuleApplicationController
    {
    }
}

namespace Rendazo.ApplicationModel.Commands
{
    /// <summary>
    /// A composite command of its own (not Prism's): modules register child commands, Execute runs every child that
    /// can run with the parameter; it can run when any child can.
    /// </summary>
    public class CompositeCommandReplacement : ICommand
    {
        private readonly List<ICommand> _commands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public void RegisterCommand(ICommand command)
        {
            lock (_commands)
            {
                if (_commands.Contains(command))
                {
                    return;
                }
                _commands.Add(command);
            }
            command.CanExecuteChanged += OnChildCanExecuteChanged;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void UnregisterCommand(ICommand command)
        {
            lock (_commands)
            {
                if (!_commands.Remove(command))
                {
                    return;
                }
            }
            command.CanExecuteChanged -= OnChildCanExecuteChanged;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return Kopie().Any(c => c.CanExecute(parameter));
        }

        public void Execute(object parameter)
        {
            foreach (var command in Kopie().Where(c => c.CanExecute(parameter)))
            {
                command.Execute(parameter);
            }
        }

        private List<ICommand> Kopie()
        {
            lock (_commands)
            {
                return _commands.ToList();
            }
        }

        private void OnChildCanExecuteChanged(object sender, EventArgs e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace Rendazo.ApplicationModel.Contracts
{
    public interface IModuleApplicationViewModel
    {
        string ModuleApplicationName { get; set; }
    }

    /// <summary>The load steps of a view model: before and after loading; IsInit and InitComplete after the load.</summary>
    public interface IInitManager
    {
        void DoBeforeLoad();

        void DoAfterLoad();

        bool IsInit { get; }

        event EventHandler<EventArgs> InitComplete;
    }
}

namespace Rendazo.ApplicationModel.Services
{
    /// <summary>The arguments of a hint popup.</summary>
    public class PopupArgs
    {
    }

    /// <summary>Stored answers to the program's hints and the product data they show.</summary>
    public interface IHinweisManager
    {
        bool WBTest { get; }

        string ApplikationsName { get; }

        string ProduktnameKurz { get; }

        string Produktname { get; }

        string ExecutingDirectory { get; }

        string Derivat { get; set; }

        void SetDerivat(string derivat);

        int? TryGetResult(int hinweisId, out bool exist);

        void SaveNewHint(int hinweisId, int ergebnis, bool istFrage);

        IEnumerable<int?> GetXmlIds(bool isQuestion);

        int GetResult(int? id);

        void SaveHints(IEnumerable<int> hints, IEnumerable<int> questions);

        void LogException(Exception exception);

        void UpdatePopupArgs(PopupArgs popupArgs);
    }
}
