// Stand-in for the maker's UI library Rendazo.UI.Controls (status bar, navigation, property grid, grid column
// settings), which cannot be had: the types the services layer names, with the members it calls. The controls
// are drawn by the host program; here they only hold their values.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.UI.Controls
{
    /// <summary>The kinds of status-bar messages; the numbers are stored with each message.</summary>
    public enum HistoryMessageType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        Tip = 3,
        Notify = 4
    }

    public interface IMessageHistoryObject
    {
        bool IsRead { get; set; }
    }

    /// <summary>Raised by the message history of the status bar: one message or several.</summary>
    public class MessageHistoryEventArgs : EventArgs
    {
        public object Message { get; set; }

        public IEnumerable Messages { get; set; }
    }

    public enum DockStates
    {
        Top,
        Bottom,
        Left,
        Right
    }

    /// <summary>A group of the navigation bar: a header over its items, running its command when clicked.</summary>
    public class NavigationCategory : ItemsControl
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(NavigationCategory));

        public object Header { get; set; }

        public bool MouseOverEnabled { get; set; }

        public object CommandParameter { get; set; }
    }

    public class RendazoPropertyGridControl : Control
    {
        public bool TabsActive { get; set; }

        public void FocusFirstProperty()
        {
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }

    public class RendazoMenuItem : MenuItem
    {
    }
}

namespace Rendazo.UI.Controls.Commands
{
    /// <summary>The commands the status bar of the host registers its handlers on.</summary>
    public static class StatusbarCommands
    {
        public static CompositeCommand ClearMessagesCommand { get; } = new CompositeCommand();

        public static CompositeCommand ShowMessage { get; } = new CompositeCommand();

        public static CompositeCommand ShowMessageWithoutAnimation { get; } = new CompositeCommand();
    }
}

namespace Rendazo.UI.Controls.Classes
{
    public interface IRendazoGridColumnSetting
    {
        string PropertyName { get; }

        int SortIndex { get; }

        ColumnSortOrder SortOrder { get; }
    }

    /// <summary>The column settings the grid control reads, in order.</summary>
    public class RendazoGridColumnSettings : Collection<IRendazoGridColumnSetting>
    {
        public void AddSetting(IRendazoGridColumnSetting setting)
        {
            Add(setting);
        }
    }
}
