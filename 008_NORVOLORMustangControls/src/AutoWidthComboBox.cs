/*
 * Widens the combo box's content column to fit its widest item. Changes to the item collection go
 * into a subject, pass through Choke with a 50 ms span, and reach UpdateWidth on the control's
 * dispatcher. Applying the template calls UpdateWidth directly. Both hooks look up the two
 * template parts on first use, because either one may run first. Dispose releases the subscription
 * and the subject and sets them to null, after which both hooks skip the width work.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.ReactiveExtensions;
namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Adjusts its width to be as wide as its longest item.
    /// </summary>
    [TemplatePart(Name = "PART_ContentPresenter", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_CPColumn", Type = typeof(ColumnDefinition))]
    public class AutoWidthComboBox : ComboBox, IDisposable
    {
        /// <summary>
        /// Nulled by Dispose, so the null checks in OnItemsChanged and OnApplyTemplate become the
        /// signal that the control is disposed.
        /// </summary>
        Subject<NotifyCollectionChangedEventArgs> itemsChanged;
        IDisposable itemsChangedSubscription;
        bool disposed;
        ContentPresenter contentPresenter = null;
        ColumnDefinition cpColumn = null;
        /// <summary>
        /// Holds the last nonzero measurement, so a pass that measures no container does not shrink
        /// the column down to margins only.
        /// </summary>
        double widthOfLongestItem = 0;

        public AutoWidthComboBox()
        {
            this.itemsChanged = new Subject<NotifyCollectionChangedEventArgs>();
            // ObserveOn puts UpdateWidth on the dispatcher thread, which it needs because it
            // measures and resizes UI elements.
            this.itemsChangedSubscription =
                this.itemsChanged
                .Choke(TimeSpan.FromMilliseconds(50))
                .ObserveOn(this.Dispatcher)
                .Subscribe(
                    e => this.UpdateWidth()
                );
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (itemsChanged != null)
            {
                // Lazy part lookup, since items can change before OnApplyTemplate runs; until both
                // parts are found, UpdateWidth does nothing.
                if (contentPresenter == null)
                {
                    contentPresenter = (ContentPresenter)GetTemplateChild("PART_ContentPresenter");
                    cpColumn = (ColumnDefinition)GetTemplateChild("PART_CPColumn");
                }                
                this.itemsChanged.OnNext(e);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.itemsChanged != null)
            {
                if (contentPresenter == null)
                {
                    contentPresenter = (ContentPresenter)GetTemplateChild("PART_ContentPresenter");
                    cpColumn = (ColumnDefinition)GetTemplateChild("PART_CPColumn");
                }
                this.UpdateWidth();
            }
        }
        
        void UpdateWidth()
        {
            if (this.HasItems && contentPresenter != null && cpColumn != null)
            {
                var tempLongestItem = CalculateLengthOfLongestItem();
                // Zero means no container was measured, so the previous width is kept.
                if (tempLongestItem != 0)
                {
                    widthOfLongestItem = tempLongestItem;
                }
                // Example: a widest item of 80 with presenter margins of 4 and 6 gives a column
                // width of 90.
                var newWidth = new GridLength(widthOfLongestItem + contentPresenter.Margin.Left + contentPresenter.Margin.Right);
                // The column is set only when the new width exceeds the combo box's MinWidth; with
                // MinWidth 100, a width of 90 leaves the column unchanged.
                if (widthOfLongestItem != 0 && newWidth.Value > MinWidth)
                {
                    cpColumn.Width = newWidth;
                }
            }
        }

        double CalculateLengthOfLongestItem()
        {
            double maxitemsize = 0;

            // this has to be done because control that created in code don't load in
            // design time code.
            IsDropDownOpen = true;
            foreach (var item in Items)
            {
                ComboBoxItem comboBoxItem = null;
                try
                {
                    // Items without a generated container give null, and any exception is
                    // swallowed; either way the item is skipped.
                    comboBoxItem = ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                } catch { /* silence is golden */ }
                
                if (comboBoxItem != null)
                {
                    // Measuring with unbounded space yields each item's natural width.
                    comboBoxItem.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    if (comboBoxItem.DesiredSize.Width > maxitemsize)
                    {
                        maxitemsize = comboBoxItem.DesiredSize.Width;
                    }
                }
            }
            // The drop-down is closed afterwards whether or not it was open before this call.
            IsDropDownOpen = false;

            return maxitemsize;
        }

        #region IDisposable Implementation
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops, and managed resources are released only
        /// when called from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.itemsChangedSubscription != null)
                    {                        
                        this.itemsChangedSubscription.Dispose();
                        this.itemsChangedSubscription = null;
                    }

                    if (this.itemsChanged != null)
                    {
                        this.itemsChanged.Dispose();
                        this.itemsChanged = null;
                    }
                }

                this.disposed = true;
            }
        }
        #endregion
    }
}
