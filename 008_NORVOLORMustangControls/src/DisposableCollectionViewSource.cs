namespace NORVOLOR.Mustang.Controls;

using System.Collections;
using System.ComponentModel;

/// <summary>
/// Collection view source that can be disposed.
/// </summary>
public static class DisposableCollectionViewSource
{
    /// <summary>
    /// Acquires a default <see cref="ICollectionView"/> from a list or <see cref="IEnumerable"/> source object.
    /// </summary>
    /// <param name="source">List or <see cref="IEnumerable"/> to acquire an <see cref="ICollectionView"/> from.</param>
    /// <returns>The default <see cref="ICollectionView"/>.</returns>
    public static ICollectionView GetDefaultView(IEnumerable source)
    {
        // IList sources get a ListCollectionView, matching the default choice WPF makes for lists,
        // so sorting and grouping stay available.
        if (source is IList list)
        {
            return new DisposableListCollectionView(list);
        }
        else
        {
            // Plain enumerables fall back to the basic view; the caller owns the result and should
            // dispose it through IDisposable.
            return new DisposableCollectionView(source);
        }
    }
}
