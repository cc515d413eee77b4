// Stand-in for CommunityToolkit.Maui.Markup's GridRowsColumns (not served): row and column definitions in one call.
namespace CommunityToolkit.Maui.Markup;

public static class GridRowsColumns
{
    public static GridLength Auto => GridLength.Auto;
    public static GridLength Star => GridLength.Star;

    public static class Rows
    {
        public static RowDefinitionCollection Define(params GridLength[] heights) =>
            new(heights.Select(h => new RowDefinition(h)).ToArray());
    }

    public static class Columns
    {
        public static ColumnDefinitionCollection Define(params GridLength[] widths) =>
            new(widths.Select(w => new ColumnDefinition(w)).ToArray());
    }
}
