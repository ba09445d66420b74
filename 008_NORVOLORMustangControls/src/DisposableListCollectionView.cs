namespace NORVOLOR.Mustang.Controls;

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Data;

/// <summary>
/// ListCollectionView implements <see cref="IList"/>, with INotifyCollectionChanged
/// support in order to keep data-bound views in sync with the underlying collection
/// that can be disposed.
/// </summary>
public sealed class DisposableListCollectionView : ListCollectionView, IDisposable
{
    /// <summary>
    /// Null when the list does not raise change notifications, so Dispose then does nothing.
    /// </summary>
    private readonly INotifyCollectionChanged? collection;

    /// <summary>
    /// Initializes a new instance of the <see cref="DisposableListCollectionView"/> class.
    /// </summary>
    /// <param name="list">List whose elements will be accessed.</param>
    public DisposableListCollectionView(IList list)
        : base(list)
    {
        // Kept so Dispose can detach the handler the base view attached to this list.
        this.collection = list as INotifyCollectionChanged;
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Safe to repeat: removing a handler that is no longer attached is ignored by the event.
        if (this.collection is not null)
        {
            // Detaching lets a long-lived source collection release this view and its bound items.
            this.collection.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnCollectionChanged);
        }
    }
}
