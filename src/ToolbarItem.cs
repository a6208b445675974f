/*
 * Describes one toolbar entry whose visibility flag is stored in configuration per module, under a
 * key built from its header plus "IsVisibleInToolbar". Setting visibility on a child also
 * recomputes the visibility of its parent entry.
 */
namespace Rendazo.DalraNex.Services {
    using System;
    using System.Linq;
    using Rendazo.DalraNex.Services.BaseClasses;
    using Rendazo.DalraNex.Services.Configurations;

    [Serializable]
    public class ToolbarItem : CustomizableBaseItem {
        public ToolbarItem() : base() {
        }

        public ToolbarItem(string module, bool isVisibleDefaultValue, string header, ToolbarItem parent) {
            this.Module = module;
            this.IsVisibleDefaultValue = isVisibleDefaultValue;
            this.Header = header;
            this.ParentItem = parent;
        }

        public ToolbarItem(string module,
                           bool isVisibleDefaultValue,
                           string header,
                           ToolbarItem parent,
                           bool isFeatureAvailable)
            : this(module, isVisibleDefaultValue, header, parent) {
            this.IsFeatureAvailable = isFeatureAvailable;
        }

        public string Module { get; set; }

        public bool IsVisibleDefaultValue { get; set; }

        /// <summary>
        /// Reads the stored flag, passing IsVisibleDefaultValue as the default, and ANDs it with
        /// IsFeatureAvailable; so a stored true still reads as false when the feature is
        /// unavailable.
        /// </summary>
        public override bool IsVisible {
            get {
                return Config.GetBoolProperty(Module, Header + "IsVisibleInToolbar", IsVisibleDefaultValue) && IsFeatureAvailable;
            }

            // Only the raw flag is written, at database scope; IsFeatureAvailable is not stored,
            // so the getter can still return false right after setting true.
            set {
                Config.SetProperty(Config.Scope.Database, Module, Header + "IsVisibleInToolbar", value);

                // The parent is shown if at least one available, non-separator child reads
                // visible. If no child qualifies, All on the empty sequence returns true and the
                // parent is hidden. For example, hidden A, a separator and visible B make the
                // parent visible.
                if (ParentItem != null) {
                    bool isParentVisible = !ParentItem.Children
                                                      .Where(c => c.IsFeatureAvailable && c.Header != "---Trennlinie---")
                                                      .All(i => i.IsVisible == false);
                    ParentItem.IsVisible = isParentVisible;
                }

                this.OnPropertyChanged("IsVisible");
            }
        }

        public bool TempVisibility { get; set; }
    }
}
