// Stand-in for CommunityToolkit.Maui's ObservableCollectionExtensions (not served): no member is called; the class
// gives the salon's `using CommunityToolkit.Maui.Core.Extensions` its namespace.
namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
}
