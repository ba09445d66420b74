namespace NORVOLOR.Mustang.Controls;

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Data;

/// <summary>
/// Provides data model functionality for the <see cref="CollectionView"/> that can be disposed.
/// </summary>
public sealed class DisposableCollectionView : CollectionView, IDisposable
{
    /// <summary>
    /// Null when the source does not raise change notifications, in which case there is nothing to
    /// unsubscribe.
    /// </summary>
    private readonly INotifyCollectionChanged? collection;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposableCollectionView"/> class.
    /// </summary>
    /// <param name="collection"><see cref="IEnumerable"/> whose elements will be accessed.</param>
    public DisposableCollectionView(IEnumerable collection)
        : base(collection)
    {
        // Kept so Dispose can detach the handler the base view subscribed on this same source.
        this.collection = collection as INotifyCollectionChanged;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Dispose may be called more than once; removing an already removed handler has no effect.
        if (this.collection is not null)
        {
            // Removing the handler lets the source stop holding this view alive through its event.
            this.collection.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
        }
    }
}
