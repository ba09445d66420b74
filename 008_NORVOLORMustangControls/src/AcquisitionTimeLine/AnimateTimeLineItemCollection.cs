/*
 * Keeps an observable list of time-line items in step with a caller's latest list, and turns each
 * change into a sequence of animated steps. Update fills or clears the list directly when either
 * side is empty. Otherwise it removes, inserts, reorders and then edits items, matching them by
 * Reference and holding its own shallow copies. Steps that change widths normalise them to sum to
 * 1 and block until the time line raises AnimationComplete, and inserts block until PanelLoaded,
 * with each wait capped at 5000 ms. Every change to the list itself is made under syncLock, which
 * WPF shares through collection synchronization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls.AcquisitionTimeLine
{
  public sealed class AnimateTimeLineItemCollection : ObservableCollection<AcquisitionTimeLineItem>, IDisposable
  {
    /// <summary>
    /// Upper bound for every blocking wait. The Wait result is discarded, so after a timeout the
    /// step sequence simply carries on.
    /// </summary>
    private const int DefaultTimeout_ms = 5000;

    /// <summary>
    /// Guards every list change and snapshot. It is registered with WPF in the constructor, so
    /// bound views read the list under the same lock.
    /// </summary>
    private readonly object syncLock = new();
    /// <summary>
    /// Set by PanelLoaded and reset by AddItems just before inserting, so a load signal from before
    /// the inserts cannot release that wait.
    /// </summary>
    private readonly ManualResetEventSlim loadedEvent = new();
    /// <summary>
    /// Set by AnimationComplete and reset by NormalizeAndUpdateItems before it starts item updates,
    /// so each wait only ends on a later completion or on the timeout.
    /// </summary>
    private readonly ManualResetEventSlim animationEvent = new();
    private readonly AcquisitionTimeLine timeLine;
    private bool disposedValue;

    public AnimateTimeLineItemCollection(AcquisitionTimeLine timeLine)
    {
      this.timeLine = timeLine;
      this.timeLine.AnimationComplete += this.AnimationCompleted;
      this.timeLine.PanelLoaded += this.PanelLoaded;

      // EnableCollectionSynchronization runs through the application dispatcher, so the
      // constructor blocks until the UI thread has run it.
      Application.Current.Dispatcher.Invoke(() =>
      {
        BindingOperations.EnableCollectionSynchronization(this, this.syncLock);
      });
    }

    private void PanelLoaded(object sender, System.EventArgs e)
    {
      this.loadedEvent.Set();
    }

    /// <summary>
    /// The flag is tested and set under the lock, so repeated calls detach the two handlers only
    /// once.
    /// </summary>
    public void Dispose()
    {
      lock (this.syncLock)
      {
        if (this.disposedValue)
        {
          return;
        }

        this.disposedValue = true;
      }

      this.timeLine.AnimationComplete -= this.AnimationCompleted;
      this.timeLine.PanelLoaded -= this.PanelLoaded;
    }

    /// <summary>
    /// Both early branches run under one lock and never wait for events. Otherwise the steps run as
    /// remove, add, move, edit. Moves compare positions with the new list, which only line up once
    /// missing items are gone and new ones are inserted. Edits look up every new item with First,
    /// which needs all of them present.
    /// </summary>
    public void Update(IReadOnlyList<AcquisitionTimeLineItem> newItems)
    {
      lock (this.syncLock)
      {
        if (this.Count == 0)
        {
          foreach (var item in newItems)
          {
            // The collection holds shallow copies, not the caller's items, and later steps write
            // their values into these copies.
            this.Add(item.ShallowCopy());
          }

          return;
        }
        else if (newItems.Count == 0)
        {
          this.Clear();
          return;
        }
      }

      this.RemoveItems(newItems);
      this.AddItems(newItems);
      this.MoveItems(newItems);
      this.EditItems(newItems);
    }

    /// <summary>
    /// An item counts as moved when its index in the snapshot differs from its index in newItems.
    /// Moved items shrink to width 0, and the rest are renormalised and animated before any Move
    /// happens. Each moved item then gets its target width, which EditItems animates. Example:
    /// [A,B,C] to [C,A,B] marks all three. Their widths sum to 0, so Normalize leaves them
    /// unchanged.
    /// </summary>
    private void MoveItems(IReadOnlyList<AcquisitionTimeLineItem> newItems)
    {
      IList<AcquisitionTimeLineItem> currentItems;
      lock (this.syncLock)
      {
        currentItems = [.. this];
      }

      var newIndex = 0;
      var movedItems = new List<(AcquisitionTimeLineItem CurrentItem, int CurrentIndex, AcquisitionTimeLineItem NewItem, int NewIndex)>();
      foreach (var newItem in newItems)
      {
        var currentItem = currentItems.FirstOrDefault(x => x.Reference == newItem.Reference);
        var index = currentItems.IndexOf(currentItem);

        if (index != newIndex)
        {
          currentItem.RelativeWidth = 0;
          movedItems.Add((currentItem, index, newItem, newIndex));
        }

        newIndex += 1;
      }

      if (movedItems.Count == 0)
      {
        return;
      }

      this.NormalizeAndUpdateItems(currentItems);

      // Descending NewIndex order, with a fresh IndexOf under the lock each time, handles index
      // shifts caused by earlier moves. In the example, B moves to 2 giving [A,C,B], A moves to 1
      // giving [C,A,B], and C already sits at 0.
      foreach (var (CurrentItem, CurrentIndex, NewItem, NewIndex) in movedItems.OrderByDescending(x => x.NewIndex))
      {
        lock (this.syncLock)
        {
          var index = this.IndexOf(CurrentItem);
          if (index != NewIndex)
          {
            this.Move(index, NewIndex);
          }
        }

        CurrentItem.RelativeWidth = NewItem.RelativeWidth;
      }
    }

    /// <summary>
    /// Copies display values onto the held copy of each item, then renormalises and plays one
    /// animation for the whole batch.
    /// </summary>
    private void EditItems(IReadOnlyList<AcquisitionTimeLineItem> newItems)
    {
      IList<AcquisitionTimeLineItem> currentItems;
      lock (this.syncLock)
      {
        currentItems = [.. this];
      }

      foreach (var newItem in newItems)
      {
        var currentItem = currentItems.First(x => x.Reference == newItem.Reference);

        currentItem.Text = newItem.Text;
        currentItem.Color = newItem.Color;
        currentItem.IndicatorRelativeWidth = newItem.IndicatorRelativeWidth;
        currentItem.IndicatorColor = newItem.IndicatorColor;
        currentItem.RelativeWidth = newItem.RelativeWidth;
        currentItem.Tooltip = newItem.Tooltip;
        currentItem.StripeRegionRelativeWidth = newItem.StripeRegionRelativeWidth;
        currentItem.IndicatorAnimationDuration = newItem.IndicatorAnimationDuration;
        currentItem.DeterminatedIndicatorVisibility = newItem.DeterminatedIndicatorVisibility;
        currentItem.IndeterminatedIndicatorVisibility = newItem.IndeterminatedIndicatorVisibility;
      }

      this.NormalizeAndUpdateItems(currentItems);
    }

    /// <summary>
    /// Items missing from the snapshot are inserted at their position in newItems with width 0, and
    /// their real widths arrive in EditItems. The wait for PanelLoaded happens once, after all
    /// inserts, and only if something was inserted.
    /// </summary>
    private void AddItems(IReadOnlyList<AcquisitionTimeLineItem> newItems)
    {
      IList<AcquisitionTimeLineItem> currentItems;
      lock (this.syncLock)
      {
        currentItems = [.. this];
      }

      this.loadedEvent.Reset();

      var newIndex = 0;
      var raisedPropertyChanged = false;
      foreach (var newItem in newItems)
      {
        var currentItem = currentItems.FirstOrDefault(x => x.Reference == newItem.Reference);
        if (currentItem == null)
        {
          var item = newItem.ShallowCopy();
          item.RelativeWidth = 0;

          lock (this.syncLock)
          {
            this.Insert(newIndex, item);
          }

          raisedPropertyChanged = true;
        }

        newIndex += 1;
      }

      if (raisedPropertyChanged)
      {
        _ = this.loadedEvent.Wait(DefaultTimeout_ms);
      }
    }

    /// <summary>
    /// Items whose Reference is absent from newItems are marked for deletion, and the surviving
    /// items take their new widths. The widths are normalised and animated while the marked items
    /// are still in the list, and the marked items are removed only after that animation.
    /// </summary>
    private void RemoveItems(IReadOnlyList<AcquisitionTimeLineItem> newItems)
    {
      IList<AcquisitionTimeLineItem> currentItems;
      lock (this.syncLock)
      {
        currentItems = [.. this];
      }

      foreach (var currentItem in currentItems)
      {
        // find item in new one
        var newItem = newItems.FirstOrDefault(x => x.Reference == currentItem.Reference);
        if (newItem == null)
        {
          currentItem.MarkForDeletion();
        }
      }

      if (!currentItems.Any(x => x.MarkedForDeletion))
      {
        return;
      }

      foreach (var currentItem in currentItems)
      {
        var newItem = newItems.FirstOrDefault(x => x.Reference == currentItem.Reference);
        if (newItem != null)
        {
          currentItem.RelativeWidth = newItem.RelativeWidth;
        }
      }

      this.NormalizeAndUpdateItems(currentItems);

      foreach (var itemToRemove in currentItems.Where(x => x.MarkedForDeletion))
      {
        lock (this.syncLock)
        {
          _ = this.Remove(itemToRemove);
        }
      }
    }

    /// <summary>
    /// When normalising leaves no item dirty, no animation is started and there is nothing to wait
    /// for. The event is reset before any Update call, so a completion from an earlier step cannot
    /// release this wait.
    /// </summary>
    private void NormalizeAndUpdateItems(IList<AcquisitionTimeLineItem> currentItems)
    {
      Normalize(currentItems);

      if (!currentItems.Any(x => x.IsDirty))
      {
        return;
      }

      this.animationEvent.Reset();

      foreach (var currentItem in currentItems)
      {
        currentItem.Update();
      }

      _ = this.animationEvent.Wait(DefaultTimeout_ms);
    }

    private void AnimationCompleted(object sender, EventArgs e)
    {
      this.animationEvent.Set();
    }

    /// <summary>
    /// Scales the widths so they sum to 1. An empty list sums to 0 through the single null from
    /// DefaultIfEmpty. A sum of 0 or less, or exactly 1, leaves the widths unchanged. Example:
    /// widths 0, 1 and 1 sum to 2, so each is multiplied by 0.5, giving 0, 0.5 and 0.5.
    /// </summary>
    private static void Normalize(IEnumerable<AcquisitionTimeLineItem> currentItems)
    {
      var sum = currentItems.DefaultIfEmpty().Sum(x => x?.RelativeWidth ?? 0);

      if (sum <= 0 || sum == 1)
      {
        return;
      }

      var multiplier = 1d / sum;
      foreach (var item in currentItems)
      {
        item.RelativeWidth *= multiplier;
      }
    }
  }
}
