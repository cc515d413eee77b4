// Stand-in for CommunityToolkit.Maui's ToObservableCollection extension (not served).
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items) => new(items);
}
