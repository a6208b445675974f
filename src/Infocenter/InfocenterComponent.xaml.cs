/*
 * A WPF user control that shows the Info entries bound through its Messages property and builds
 * each list item's context menu right before it opens. The context-menu handler climbs from the
 * clicked text run through its content parents to find an enclosing Hyperlink. When that link's
 * absolute URI starts with http, the menu offers message copy plus open-link and copy-link
 * entries; otherwise it offers message copy only. Each menu entry passes its argument as
 * CommandParameter to one of the three commands created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Rendazo.DalraNex.Services.Classes;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.UI.Controls;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>
    ///     Interaction logic for InfocenterComponent.xaml
    /// </summary>
    public partial class InfocenterComponent : UserControl
    {
        #region fields

        /// <summary>
        /// The default value is null, so the getter returns null until something sets or binds the
        /// property.
        /// </summary>
        public static readonly DependencyProperty MessagesProperty = DependencyProperty.Register("Messages", typeof(IEnumerable<Info>), typeof(InfocenterComponent), new PropertyMetadata(null));

        public static readonly DependencyProperty RemoveInfoCommandProperty = DependencyProperty.Register("RemoveInfoCommand", typeof(ICommand), typeof(InfocenterComponent), new PropertyMetadata(null));

        #endregion fields

        public InfocenterComponent()
        {
            InitializeComponent();

            // The commands are created once per instance, so menu items built later can reference
            // them directly.
            CopyCommand = new DelegateCommand<object>(Copy_Execute);
            OpenLinkCommand = new DelegateCommand<string>(OpenLink_Execute);
            CopyLinkCommand = new DelegateCommand<string>(CopyLink_Execute);
        }

        #region Commands

        public DelegateCommand<object> CopyCommand { get; }

        public DelegateCommand<string> OpenLinkCommand { get; }

        public DelegateCommand<string> CopyLinkCommand { get; }

        #endregion Commands

        #region Properties

        public IEnumerable<Info> Messages
        {
            get
            {
                return (IEnumerable<Info>)GetValue(MessagesProperty);
            }
            set
            {
                SetValue(MessagesProperty, value);
            }
        }

        public ICommand RemoveInfoCommand
        {
            get
            {
                return (ICommand)GetValue(RemoveInfoCommandProperty);
            }
            set
            {
                SetValue(RemoveInfoCommandProperty, value);
            }
        }

        #endregion Properties

        #region events

        /// <summary>
        /// The parameter is the list item's DataContext, and the as cast hands null to the helper
        /// when it is not an Info.
        /// </summary>
        private void Copy_Execute(object message)
        {
            InfoClipboardHelper.CopyToClipboard(message as Info);
        }

        private void OpenLink_Execute(string link)
        {
            // A null or empty link is ignored, so nothing is opened.
            if (!string.IsNullOrEmpty(link))
            {
                WebHelper.CallUrl(link);
            }
        }

        private void CopyLink_Execute(string link)
        {
            // A null or empty link is ignored, so the clipboard keeps its current content.
            if (!string.IsNullOrEmpty(link))
            {
                System.Windows.Clipboard.SetText(link);
            }
        }

        /// <summary>
        /// The ContextMenu is replaced on every opening, so it always matches the text under the
        /// pointer rather than the item's previous right-click.
        /// </summary>
        private void EventSetter_OnHandler(object sender, ContextMenuEventArgs e)
        {
            var listBoxItem = sender as System.Windows.Controls.ListBoxItem;
            if (listBoxItem == null)
            {
                return;
            }

            // OriginalSource is a Run only when the click landed on text; otherwise run is null,
            // GetHyperlink returns null, and the default menu is used.
            var run = e.OriginalSource as Run;
            var hyperlink = this.GetHyperlink(run);
            // The comparison ignores case and checks only the prefix, so both http and https
            // targets get the link entries, while a scheme such as mailto gets the default menu.
            if (hyperlink != null && hyperlink.NavigateUri?.AbsoluteUri != null && hyperlink.NavigateUri.AbsoluteUri.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                listBoxItem.ContextMenu = this.CreateLinkContextMenu(listBoxItem, hyperlink.NavigateUri.AbsoluteUri);
            }
            else
            {
                listBoxItem.ContextMenu = this.CreateDefaultContextMenu(listBoxItem);
            }
        }

        /// <summary>
        /// Recursion climbs Parent links until one is exactly of type Hyperlink. A parent that is
        /// not a FrameworkContentElement turns into null through the as cast, and the next call
        /// then returns null.
        /// </summary>
        private Hyperlink GetHyperlink(FrameworkContentElement fce)
        {
            if (fce?.Parent == null)
            {
                return null;
            }

            return fce.Parent.GetType() == typeof(Hyperlink)
                ? fce.Parent as Hyperlink
                : this.GetHyperlink(fce.Parent as FrameworkContentElement);
        }

        /// <summary>
        /// Starting from the default menu keeps the message-copy entry first, followed by a
        /// separator and two entries that both receive the same link string.
        /// </summary>
        private ContextMenu CreateLinkContextMenu(System.Windows.Controls.ListBoxItem listBoxItem, string link)
        {
            var contextMenu = this.CreateDefaultContextMenu(listBoxItem);
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(new RendazoMenuItem
            {
                Header = "Link öffnen",
                Command = this.OpenLinkCommand,
                CommandParameter = link
            });
            contextMenu.Items.Add(new RendazoMenuItem
            {
                Header = "Link kopieren",
                Command = this.CopyLinkCommand,
                CommandParameter = link
            });

            return contextMenu;
        }

        private ContextMenu CreateDefaultContextMenu(System.Windows.Controls.ListBoxItem listBoxItem)
        {
            return new ContextMenu
            {
                Items =
                {
                    new RendazoMenuItem
                    {
                        // The DataContext is captured when the menu is built and is what
                        // Copy_Execute receives.
                        Header = "Nachricht kopieren",
                        Command = this.CopyCommand,
                        CommandParameter = listBoxItem?.DataContext
                    }
                }
            };
        }

        #endregion events
    }
}
