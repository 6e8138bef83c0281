// Stand-in for DevExpress.Data (ColumnSortOrder, SummaryItemType): the enums the grid and the XML config use.
namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum SummaryItemType { None }
}
