/*
 * Holds the settings of one grid column: fixed defaults given at construction, plus current width,
 * display index, visibility and sort state. Setting width, sort state, display index or visibility
 * calls InformOwner, so the owning settings object hears of each change; width and sort state do
 * so only on an actual change. Serialize writes a version and then five values under named tags.
 * Deserialize reads them back in the same order through the same setters, so loading also notifies
 * an attached owner.
 */
using System;
using System.Windows;
using Rendazo.DalraNex.Services.BaseClasses;
using Rendazo.DalraNex.Services.Interface;
using Rendazo.UI.Controls.Classes;
using Rendazo.Utils.Classes;
using Rendazo.Utils.Classes.StreamWriterReader;
using DevExpress.Data;

namespace Rendazo.DalraNex.Services.BaseClasses
{
    public class GridSettingItemV2 : CustomizableBaseItem, IPrintableGridItem, ISearchableGridItem, IRendazoGridColumnSetting, IStreamWriterReaderSerializable
    {
        #region constants

        /// <summary>
        /// Tag names passed with each value. Serialize and Deserialize use the same constant for
        /// each field, so both sides name every value alike.
        /// </summary>
        private static class TagConstants
        {
            /// <summary>
            /// Version
            /// </summary>
            public const string Version = "Version";

            /// <summary>
            /// Index
            /// </summary>
            public const string Index = "Index";

            /// <summary>
            /// Width
            /// </summary>
            public const string Width = "Width";

            /// <summary>
            /// Visibility
            /// </summary>
            public const string Visible = "Visible";

            public const string SortIndex = "SortIndex";

            /// <summary>
            /// SortOrder
            /// </summary>
            public const string SortOrder = "SortOrder";
        }

        #endregion

        /// <summary>
        /// Format version, written as the first value of each serialized item.
        /// </summary>
        private const int ActVersion = 1;

        public int ColumnId { get; set; }

        /// <summary>
        /// Defaults are set only through the constructors and are not serialized; only the current
        /// values are written.
        /// </summary>
        public bool DefaultIsVisible { get; private set; }

        public int DefaultDisplayIndex { get; private set; }

        public int DefaultSortIndex { get; set; }

        public ColumnSortOrder DefaultSortOrder { get; set; }

        public double DefaultWidth { get; private set; }

        public bool CanSort { get; set; }

        public string TemplateName { get; set; }

        public string PropertyName { get; set; }

        public string StringFormat { get; set; }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Forwards to Width, so callers using the printable-grid interface get the same change
        /// check and owner notification.
        /// </summary>
        public double ColumnWidthValue
        {
            get { return Width; }
            set { Width = value; }
        }

        public string SumValueString { get; set; }

        public SettingsBaseV2 Owner { get; set; }

        /// <summary>
        /// Shared setup for the public constructors, where -1 and None mean no column id and no
        /// sorting. SortIndex goes through its setter, but Owner is still null here, so no owner is
        /// told. Width is never set by a constructor, so it stays 0 until assigned or deserialized;
        /// DefaultWidth only records the given value.
        /// </summary>
        private GridSettingItemV2()
        {
            CanSort = false;
            ColumnId = -1;
            DefaultSortIndex = -1;
            DefaultSortOrder = ColumnSortOrder.None;
            SortIndex = -1;
            SortOrder = ColumnSortOrder.None;
        }

        /// <summary>
        /// Uses a default width of 100.
        /// </summary>
        public GridSettingItemV2(string header, bool defaultIsVisible, int defaultDisplayIndex)
            : this(header, defaultIsVisible, defaultDisplayIndex, 100)
        {
        }

        public GridSettingItemV2(string header, bool defaultIsVisible, int defaultDisplayIndex, double defaultWidth)
            : this()
        {
            Header = header;
            DefaultIsVisible = defaultIsVisible;
            DefaultDisplayIndex = defaultDisplayIndex;
            DefaultWidth = defaultWidth;
        }

        private double _width;
        public override double Width
        {
            get { return _width; }
            set
            {
                // Values that differ by 0.001 or less count as equal. For example, 100 to 100.0005
                // raises nothing, while 100 to 100.01 raises PropertyChanged and informs the
                // owner.
                if (Math.Abs(_width - value) > 0.001)
                {
                    _width = value;
                    OnPropertyChanged();
                    InformOwner();
                }
            }
        }

        private ColumnSortOrder _sortOrder;
        public ColumnSortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    OnPropertyChanged();
                    InformOwner();
                }
            }
        }

        private int _sortIndex;
        public int SortIndex
        {
            get
            {
                return _sortIndex;
            }
            set
            {
                if (_sortIndex != value)
                {
                    _sortIndex = value;
                    OnPropertyChanged();
                    InformOwner();
                }
            }
        }

        public override int DisplayIndex
        {
            get { return base.DisplayIndex; }
            set
            {
                base.DisplayIndex = value;

                // Runs on every assignment, even when the value is unchanged, unlike Width and the
                // sort properties.
                InformOwner();
            }
        }

        public override bool IsVisible
        {
            get { return base.IsVisible; }
            set
            {
                base.IsVisible = value;

                InformOwner();
            }
        }

        /// <summary>
        /// Does nothing while Owner is null.
        /// </summary>
        private void InformOwner()
        {
            if (Owner != null)
            {
                Owner.PropertiesChanged();
            }
        }

        /// <summary>
        /// Reads in exactly the order Serialize writes. Each value goes through its property
        /// setter, so an attached Owner receives PropertiesChanged for changed width and sort
        /// values and for every DisplayIndex and IsVisible assignment.
        /// </summary>
        public void Deserialize(BStreamReader reader, int parentVersionToCheck)
        {
            int version = reader.ReadInt32(TagConstants.Version);
            DisplayIndex = reader.ReadInt32(TagConstants.Index);
            Width = reader.ReadDouble(TagConstants.Width);
            IsVisible = reader.ReadBoolean(TagConstants.Visible);
            SortIndex = reader.ReadInt32(TagConstants.SortIndex);
            // SortOrder is stored as its int value and cast back to the enum here.
            SortOrder = (ColumnSortOrder)reader.ReadInt32(TagConstants.SortOrder);
        }

        public void Serialize(BStreamWriter writer)
        {
            // A null writer throws ValueNullException before anything is written.
            if (writer == null)
            {
                throw new ValueNullException("writer");
            }

            writer.Write(ActVersion, TagConstants.Version);
            writer.Write(DisplayIndex, TagConstants.Index);
            writer.Write(Width, TagConstants.Width);
            writer.Write(IsVisible, TagConstants.Visible);
            writer.Write(SortIndex, TagConstants.SortIndex);
            writer.Write((int)SortOrder, TagConstants.SortOrder);
        }
    }
}
