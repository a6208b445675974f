/*
 * Column description for printing: headers, format, alignment, position, width and a sum text,
 * plus the inherited searchable members.
 */
using System.Windows;

namespace Rendazo.DalraNex.Services.Interface
{
    public interface IPrintableGridItem : ISearchableGridItem
    {
        string Header { get; set; }

        string DisplayHeader { get; set; }

        string StringFormat { get; set; }

        TextAlignment TextAlignment { get; set; }

        int DisplayIndex { get; set; }

        double ColumnWidthValue { get; set; }

        string SumValueString { get; set; }
    }
}
