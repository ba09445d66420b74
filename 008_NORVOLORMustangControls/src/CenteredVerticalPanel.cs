/*
 * Lays out child elements in a single vertical column centred on one chosen child, which is drawn
 * slightly enlarged while the others are drawn shrunk. Measuring stacks the children's heights,
 * and arranging places each child at its own desired size at the origin. The actual on-screen
 * position and scale come from a translate and scale transform that are animated on the dispatcher
 * after the arrange pass. Changing the centred child, through the scroll commands, the mouse wheel
 * or the CenteredItem property, forces a new layout pass, which slides every child to its new
 * slot. When children would fall outside the panel and wrapping is on, the column is treated as
 * circular.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NORVOLOR.Mustang.Controls
{
    public class CenteredVerticalPanel : Panel
    {
        /// <summary>
        /// Vertical gap in device-independent units between neighbouring children, used both when
        /// measuring and when positioning.
        /// </summary>
        private const int SpacingYMargin = 3;
        /// <summary>
        /// Scale of the centred child; the measured width is widened by the same factor so the
        /// enlarged child still fits.
        /// </summary>
        private const double SelectedScaleFactor = 1.05;

        /// <summary>
        /// The two commands are handled by class-level bindings registered in the static
        /// constructor, so a button needs only Command and CommandTarget to drive a panel.
        /// </summary>
        public static readonly RoutedCommand ScrollDownCommand;
        public static readonly RoutedCommand ScrollUpCommand;

        /// <summary>
        /// CenteredItem must hold one of the panel's own child elements, because it is found by
        /// reference comparison against Children.
        /// </summary>
        public static readonly DependencyProperty CenteredItemProperty;
        public static readonly DependencyProperty ApplyItemScalingProperty;
        public static readonly DependencyProperty SupportMouseWheelProperty;
        public static readonly DependencyProperty ItemsBelowLastFullyVisibleItemProperty;
        public static readonly DependencyProperty ItemsAboveFirstFullyVisibleItemProperty;
        public static readonly DependencyProperty WrapItemsProperty;

        static CenteredVerticalPanel()
        {
            ScrollDownCommand = new RoutedCommand("ScrollDown", typeof(CenteredVerticalPanel));
            ScrollUpCommand = new RoutedCommand("ScrollUp", typeof(CenteredVerticalPanel));

            CenteredItemProperty = DependencyProperty.Register("CenteredItem", typeof(object), typeof(CenteredVerticalPanel),
               new FrameworkPropertyMetadata(null, RequiresLayoutUpdate));

            ApplyItemScalingProperty = DependencyProperty.Register("ApplyItemScaling", typeof(bool), typeof(CenteredVerticalPanel),
                new FrameworkPropertyMetadata(true, RequiresLayoutUpdate));

            SupportMouseWheelProperty = DependencyProperty.Register("SupportMouseWheel", typeof(bool), typeof(CenteredVerticalPanel),
                new FrameworkPropertyMetadata(true));

            ItemsBelowLastFullyVisibleItemProperty = DependencyProperty.Register("ItemsBelowLastFullyVisibleItem",
                typeof(bool), typeof(CenteredVerticalPanel), new FrameworkPropertyMetadata(false));

            ItemsAboveFirstFullyVisibleItemProperty = DependencyProperty.Register("ItemsAboveFirstFullyVisibleItem",
                typeof(bool), typeof(CenteredVerticalPanel), new FrameworkPropertyMetadata(false));

            WrapItemsProperty = DependencyProperty.Register("WrapItems",
                typeof(bool), typeof(CenteredVerticalPanel), new FrameworkPropertyMetadata(true));

            CommandManager.RegisterClassCommandBinding(typeof(CenteredVerticalPanel), new CommandBinding(ScrollDownCommand, ScrollDownExecute, ScrollDownCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(CenteredVerticalPanel), new CommandBinding(ScrollUpCommand, ScrollUpExecute, ScrollUpCanExecute));
        }

        /// <summary>
        /// The wheel handler is attached per instance; whether it acts is decided at event time by
        /// SupportMouseWheel.
        /// </summary>
        public CenteredVerticalPanel()
        {
            MouseWheel += CenteredVerticalPanel_MouseWheel;
        }

        public object CenteredItem
        {
            get
            {
                return GetValue(CenteredItemProperty);
            }
            set
            {
                SetValue(CenteredItemProperty, value);
            }
        }

        public bool ApplyItemScaling
        {
            get
            {
                return (bool)GetValue(ApplyItemScalingProperty);
            }
            set
            {
                SetValue(ApplyItemScalingProperty, value);
            }
        }
        public bool SupportMouseWheel
        {
            get
            {
                return (bool)GetValue(SupportMouseWheelProperty);
            }
            set
            {
                SetValue(SupportMouseWheelProperty, value);
            }
        }

        /// <summary>
        /// The read-only flags are recomputed on every arrange pass and drive scroll-button
        /// visibility through BindToScrollButtons.
        /// </summary>
        public bool ItemsAboveFirstFullyVisibleItem
        {
            get
            {
                return (bool)GetValue(ItemsAboveFirstFullyVisibleItemProperty);
            }
            private set
            {
                SetValue(ItemsAboveFirstFullyVisibleItemProperty, value);
            }
        }

        public bool ItemsBelowLastFullyVisibleItem
        {
            get
            {
                return (bool)GetValue(ItemsBelowLastFullyVisibleItemProperty);
            }
            private set
            {
                SetValue(ItemsBelowLastFullyVisibleItemProperty, value);
            }
        }

        /// <summary>
        /// Only the default value of true is ever seen from outside, because the setter is private.
        /// </summary>
        public bool WrapItems
        {
            get
            {
                return (bool)GetValue(WrapItemsProperty);
            }
            private set
            {
                SetValue(WrapItemsProperty, value);
            }
        }

        /// <summary>
        /// InvalidateVisual forces a new layout pass, so ArrangeOverride reruns and the children
        /// slide to the slots for the new centred item or scaling setting.
        /// </summary>
        private static void RequiresLayoutUpdate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null)
            {
                CenteredVerticalPanel panel = d as CenteredVerticalPanel;
                panel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Width is the widest child's desired width; height is 3 plus 3 plus the height for each
        /// child, capped at the available height.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0;
            double height = CenteredVerticalPanel.SpacingYMargin;

            foreach (UIElement elem in InternalChildren)
            {
                try
                {
                    // Any exception thrown by a child's Measure is caught and ignored, and that
                    // child's current DesiredSize is used as it stands.
                    elem.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                }
                catch
                {
                }


                // use desired width, because it represents the elements natural width
                // (up to width of stackpanel), and we don't want it to shrink when scrolling.
                if (elem.DesiredSize.Width > width)
                {
                    width = elem.DesiredSize.Width;
                }

                height += CenteredVerticalPanel.SpacingYMargin + elem.DesiredSize.Height;
            }

            // For example, a widest child of 200 gives a panel width of 210, leaving room for the
            // 1.05 scale of the centred child.
            width *= CenteredVerticalPanel.SelectedScaleFactor;
            // Capping the height makes the panel no taller than its slot, so extra children fall
            // outside it and trigger wrapping or the overflow flags.
            height = Math.Min(height, availableSize.Height);

            return new Size(width, height);
        }

        /// <summary>
        /// Each child gets an offset equal to the centred index minus its own index, so children
        /// with lower indexes sit above the centred one and children with higher indexes sit below
        /// it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            int animationSpeed = 0;
            if (Children.Count == 0)
            {
                return finalSize;
            }

            // The flags are reset before the loop and then set again by any child that still ends
            // up outside the panel.
            int currentIndex = DetermineCenteredItemIndex();
            int childOffsetIndex = currentIndex;
            ItemsAboveFirstFullyVisibleItem = false;
            ItemsBelowLastFullyVisibleItem = false;

            // Detect if we need wrapping.
            bool useWrapping = IsWrappingRequired(finalSize);

            // If need wrapping calculate the range free borders.
            int visibleRangeBottomBorder = 0;
            // With five children the borders are 2 and -2; with four they are 2 and -1, so the
            // extra slot goes to the side of positive offsets, which is above.
            int visibleRangeTopBorder = 0;
            if (useWrapping)
            {
                visibleRangeBottomBorder = (int)Math.Ceiling((InternalChildren.Count - 1) / 2.0);
                visibleRangeTopBorder = -(int)Math.Floor((InternalChildren.Count - 1) / 2.0);
            }

            // totalOffset is the running index of the current child in the loop.
            int totalOffset = 0;

            // Iterate over the children and arrange them based upon their offset.
            int visibleChildOffsetIndex = 0;
            // childOffsetIndex and totalOffset move together, so childOffsetIndex always equals
            // the centred index minus totalOffset.
            foreach (UIElement child in InternalChildren)
            {
                // By default the displayed offset index of a child is the same
                // as its actual offset index, so the child with offset index 0
                // is placed as the centered item and the others are placed
                // above and below it.
                visibleChildOffsetIndex = childOffsetIndex;

                // If wrapping is needed, calculate the replacement offset:
                if (useWrapping)
                {
                    // For items placed below the centered item
                    if (childOffsetIndex > visibleRangeBottomBorder)
                    {
                        // This works out to the child's offset minus the child count; with five
                        // children and the last one centred, child 0 has offset 4 and moves to -1,
                        // directly below the centred item.
                        visibleChildOffsetIndex = currentIndex - (InternalChildren.Count + totalOffset);
                    }
                    // For items placed above the centered item
                    else if (childOffsetIndex < visibleRangeTopBorder)
                    {
                        // This works out to the child's offset plus the child count; with five
                        // children and the first one centred, child 4 has offset -4 and moves to
                        // 1, directly above.
                        visibleChildOffsetIndex = InternalChildren.Count - totalOffset + currentIndex;
                    }
                }

                // finalSize is passed by reference but is only read.
                Point childPosition = CalculateChildPosition(ref finalSize, visibleChildOffsetIndex, child);

                // A normal move slides over 200 ms; the overflow cases below set the speed to 0 so
                // a wrapped child jumps instead of sliding across the whole column.
                animationSpeed = 200;

                // If this is above the first item then show it at the last.
                if (childPosition.Y < 0)
                {
                    // The fallback recomputes from the original offset, not from the wrapped one
                    // chosen above.
                    if (WrapItems)
                    {
                        visibleChildOffsetIndex = currentIndex - (InternalChildren.Count + totalOffset);
                        childPosition = CalculateChildPosition(ref finalSize, visibleChildOffsetIndex, child);
                        animationSpeed = 0;
                    }

                    // The flag is set even when the child was wrapped back into view.
                    ItemsAboveFirstFullyVisibleItem = true;
                }
                // If this is below the last item then show it at the first.
                else if (childPosition.Y + child.DesiredSize.Height > finalSize.Height)
                {
                    if (WrapItems)
                    {
                        visibleChildOffsetIndex = InternalChildren.Count - totalOffset + currentIndex;
                        childPosition = CalculateChildPosition(ref finalSize, visibleChildOffsetIndex, child);
                        animationSpeed = 0;
                    }

                    ItemsBelowLastFullyVisibleItem = true;
                }

                // The value passed as visibleChildOffsetIndex decides the scale: only offset 0 is
                // enlarged.
                ArrangeChild(child as FrameworkElement, childPosition, finalSize, visibleChildOffsetIndex, animationSpeed);

                childOffsetIndex -= 1;
                totalOffset += 1;
            }

            // The centred item or the flags may have changed, so command sources are asked to
            // requery CanExecute and the scroll buttons can update their enabled state.
            CommandManager.InvalidateRequerySuggested();

            return finalSize;
        }

        /// <summary>
        /// Runs the same position calculation as ArrangeOverride without wrapping and returns true
        /// as soon as any child's top is above 0 or its bottom is below the panel's height.
        /// </summary>
        private bool IsWrappingRequired(Size finalSize)
        {
            int centerItemIndex = DetermineCenteredItemIndex();
            int childOffsetIndex = centerItemIndex;

            foreach (UIElement child in InternalChildren)
            {
                Point childPosition = CalculateChildPosition(ref finalSize, childOffsetIndex, child);

                // The item lies above the top of the panel.
                if (childPosition.Y < 0)
                {
                    return true;
                }

                // The item lies below the bottom of the panel.
                if (childPosition.Y + child.DesiredSize.Height > finalSize.Height)
                {
                    return true;
                }

                childOffsetIndex -= 1;
            }

            return false;
        }

        /// <summary>
        /// Y is the panel's vertical centre minus offset times the child's height plus the gap,
        /// minus half the child's height; with a panel height of 300, a child height of 40 and
        /// offset 1, Y is 150 - 43 - 20 = 87. Each child uses only its own height, so children of
        /// different heights are not stacked cumulatively.
        /// </summary>
        private Point CalculateChildPosition(ref Size finalSize, int offsetIndex, UIElement elem)
        {
            // Smallest (on Y Axis) Item is top align with the available height.
            Point finalPosition = new Point(0, offsetIndex * (elem.DesiredSize.Height + SpacingYMargin) * -1);
            Point centeredPoint = new Point(0, 0);

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                case HorizontalAlignment.Stretch:
                default:
                    // Stretch and any unlisted alignment are treated like Center, and the panel's
                    // own HorizontalAlignment decides where every child sits horizontally.
                    centeredPoint = new Point((finalSize.Width / 2) - (elem.DesiredSize.Width * 0.5),
                        (finalSize.Height / 2) + finalPosition.Y - (elem.DesiredSize.Height / 2));
                    break;
                case HorizontalAlignment.Left:
                    centeredPoint = new Point(0,
                        (finalSize.Height / 2) + finalPosition.Y - (elem.DesiredSize.Height / 2));
                    break;
                case HorizontalAlignment.Right:
                    centeredPoint = new Point(finalSize.Width - elem.DesiredSize.Width,
                        (finalSize.Height / 2) + finalPosition.Y - (elem.DesiredSize.Height / 2));
                    break;
            }

            return centeredPoint;
        }

        /// <summary>
        /// Figures out the scaling and position of the child.
        /// </summary>
        /// <param name="element">The child that is being arranged.</param>
        /// <param name="finalPosition">The position of the child panel.</param>
        /// <param name="availableSize">The dimensions of the panel being arranged within.</param>
        /// <param name="offsetIndex">How far offset this child is from the center item.</param>
        /// <param name="animationSpeedms">The duration of the translation animation in milliseconds.</param>
        private void ArrangeChild(FrameworkElement element, Point finalPosition, Size availableSize, int offsetIndex, int animationSpeedms)
        {
            // An existing TransformGroup is reused so running animations continue from their
            // current values; any other kind of RenderTransform is replaced.
            TransformGroup group = element.RenderTransform as TransformGroup;
            TranslateTransform trans = null;
            ScaleTransform scale = null;

            // A new group gets the translate first and the scale second, so the scale is applied
            // after the move and its centre must be given in the moved position.
            if (group == null)
            {
                group = new TransformGroup();
                element.RenderTransform = group;
                group.Children.Clear();
            }
            else
            {
                foreach (var transform in group.Children)
                {
                    TranslateTransform translation = transform as TranslateTransform;
                    if (translation != null)
                    {
                        trans = translation;
                    }
                    else
                    {
                        ScaleTransform scaling = transform as ScaleTransform;
                        if (scaling != null)
                        {
                            scale = scaling;
                        }
                    }
                }
            }

            if (trans == null)
            {
                trans = new TranslateTransform();
                group.Children.Add(trans);
            }
            if (scale == null)
            {
                scale = new ScaleTransform();
                group.Children.Add(scale);
            }

            // Every child is arranged at the origin with its desired size; only the
            // TranslateTransform moves it to its slot.
            element.Arrange(new Rect(new Point(0, 0), element.DesiredSize));

            // With scaling off, the ScaleTransform keeps whatever scale it last had.
            if (ApplyItemScaling)
            {
                this.DoScaling(element, scale, finalPosition, availableSize, offsetIndex);
            }
            this.DoTranslation(element, trans, finalPosition, animationSpeedms);
        }

        /// <summary>
        /// The target position is captured as a new Point and handed to the dispatcher, so the
        /// animation starts once the current layout work is done.
        /// </summary>
        private void DoTranslation(FrameworkElement element, TranslateTransform translation, Point finalPosition, int animationSpeedms)
        {
            Point centeredPosition = new Point(finalPosition.X, finalPosition.Y);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                    new Action<FrameworkElement, TranslateTransform, Point, int>(
                        BeginTranslationAnimation), element, translation, centeredPosition, animationSpeedms);
        }

        /// <summary>
        /// Children at offset 0 grow to 1.05 and all others shrink to 0.85, both animated over 200
        /// ms.
        /// </summary>
        private void DoScaling(FrameworkElement element, ScaleTransform scale, Point finalPosition, Size availableSize, int offsetIndex)
        {
            double scaleFactorAmount = 1.0;

            if (offsetIndex != 0)
            {
                scaleFactorAmount = 0.85;
            }
            else
            {
                scaleFactorAmount = SelectedScaleFactor;
            }

            switch (HorizontalAlignment)
            {
                case HorizontalAlignment.Center:
                case HorizontalAlignment.Stretch:
                default:
                    scale.CenterX = (availableSize.Width * 0.5);
                    break;
                case HorizontalAlignment.Left:
                    scale.CenterX = 0;
                    break;
                case HorizontalAlignment.Right:
                    scale.CenterX = availableSize.Width;
                    break;
            }

            // CenterY is the middle of the child at its translated position, matching the order of
            // the translate and scale in the group.
            scale.CenterY = finalPosition.Y + (element.DesiredSize.Height * 0.5);

            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new Action<FrameworkElement, ScaleTransform, double>(
                    BeginScaleAnimation), element, scale, scaleFactorAmount);
        }

        private void BeginTranslationAnimation(FrameworkElement element, TranslateTransform trans, Point position, int animationSpeedms)
        {
            // A speed of 0 gives a zero-length animation, which places the child at once.
            Duration time = new Duration(new TimeSpan(0, 0, 0, 0, animationSpeedms));

            if (trans != null)
            {
                DoubleAnimation slideAnimator = null;
                DoubleAnimation scrollAnimator = null;
                scrollAnimator = new DoubleAnimation(position.X, time);
                slideAnimator = new DoubleAnimation(position.Y, time);

                // SnapshotAndReplace starts the new animation from the current animated value, so
                // fast repeated scrolling keeps moving from the current value.
                trans.BeginAnimation(TranslateTransform.XProperty, scrollAnimator, HandoffBehavior.SnapshotAndReplace);
                trans.BeginAnimation(TranslateTransform.YProperty, slideAnimator, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// SnapshotAndReplace lets a new scale animation take over from the current animated value
        /// when the centred item changes quickly.
        /// </summary>
        private void BeginScaleAnimation(FrameworkElement element, ScaleTransform scale, double scaleFactor)
        {
            Duration time = new Duration(new TimeSpan(0, 0, 0, 0, 200));

            if (scale != null)
            {
                DoubleAnimation popoutAnimator = new DoubleAnimation(scaleFactor, time);
                DoubleAnimation popoutAnimatorVertical = new DoubleAnimation(scaleFactor, time);

                scale.BeginAnimation(ScaleTransform.ScaleXProperty, popoutAnimator, HandoffBehavior.SnapshotAndReplace);
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, popoutAnimatorVertical, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// Returns the index of the child that is the same object as CenteredItem, or 0 when
        /// CenteredItem is null or is not one of the children.
        /// </summary>
        private int DetermineCenteredItemIndex()
        {
            int centerItemIndex = 0;

            if (CenteredItem != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    if (Children[i] == CenteredItem)
                    {
                        centerItemIndex = i;
                    }
                }
            }

            return centerItemIndex;
        }

        /* Event Methods */
        private void CenteredVerticalPanel_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A negative delta moves the centre to the next child, which is below; a positive
            // delta moves it to the previous child, which is above.
            if (e.Delta < 0)
            {
                if (SupportMouseWheel)
                {
                    ScrollUp();
                }
            }
            else
            {
                if (SupportMouseWheel)
                {
                    ScrollDown();
                }
            }

            // The event is marked handled even when SupportMouseWheel is false, so the wheel never
            // bubbles on to an ancestor.
            e.Handled = true;
        }

        /* Commands and command checks. */
        private bool CanScrollDown()
        {
            int boundIndex = DetermineCenteredItemIndex();

            // With wrapping on, scrolling is always allowed; otherwise the first child cannot move
            // back further.
            return WrapItems || boundIndex > 0;
        }

        private void ScrollDown()
        {
            if (CanScrollDown() && InternalChildren.Count > 0)
            {
                // Stepping back from index 0 wraps to the last child; setting CenteredItem then
                // triggers a new layout pass.
                int movement = DetermineCenteredItemIndex() - 1;
                if (movement < 0)
                {
                    movement = InternalChildren.Count - 1;
                }

                CenteredItem = this.Children[movement];
            }
        }

        private bool CanScrollUp()
        {
            int boundIndex = DetermineCenteredItemIndex();

            // With wrapping on, scrolling is always allowed; otherwise the last child cannot move
            // on further.
            return WrapItems || boundIndex < (Children.Count - 1);
        }

        private void ScrollUp()
        {
            if (CanScrollUp() && InternalChildren.Count > 0)
            {
                // Stepping on from the last index wraps to 0.
                int movement = DetermineCenteredItemIndex() + 1;
                if (movement >= InternalChildren.Count)
                {
                    movement = 0;
                }

                CenteredItem = this.Children[movement];
            }
        }


        /// <summary>
        /// The class handlers act only when the routed event's source is a panel, which is why
        /// BindToScrollButtons sets each button's CommandTarget to the panel.
        /// </summary>
        private static void ScrollDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DependencyObject d = e.Source as DependencyObject;
            CenteredVerticalPanel panel = d as CenteredVerticalPanel;
            if (panel != null)
            {
                e.CanExecute = panel.CanScrollDown();
            }
        }

        private static void ScrollDownExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DependencyObject d = e.Source as DependencyObject;
            CenteredVerticalPanel panel = d as CenteredVerticalPanel;
            if (panel != null)
            {
                panel.ScrollDown();
            }
        }

        private static void ScrollUpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            DependencyObject d = e.Source as DependencyObject;
            CenteredVerticalPanel panel = d as CenteredVerticalPanel;
            if (panel != null)
            {
                e.CanExecute = panel.CanScrollUp();
            }
        }

        private static void ScrollUpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            DependencyObject d = e.Source as DependencyObject;
            CenteredVerticalPanel panel = d as CenteredVerticalPanel;
            if (panel != null)
            {
                panel.ScrollUp();
            }
        }

        /// <summary>
        /// The up button runs ScrollDownCommand because that command centres the previous,
        /// higher-placed child; the down button runs ScrollUpCommand for the same reason.
        /// </summary>
        public void BindToScrollButtons(ButtonBase scrollUpButton, ButtonBase scrollDownButton, bool bindVisibility)
        {
            scrollUpButton.Command = ScrollDownCommand;
            scrollUpButton.CommandTarget = this;

            scrollDownButton.Command = ScrollUpCommand;
            scrollDownButton.CommandTarget = this;

            if (bindVisibility)
            {
                // When bindVisibility is true, each button is shown only while children lie
                // outside the panel on its side, and it collapses otherwise through
                // BooleanToVisibilityConverter.
                var bindingUp = new Binding("ItemsAboveFirstFullyVisibleItem")
                {
                    Source = this,
                    Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                };
                scrollUpButton.SetBinding(UIElement.VisibilityProperty, bindingUp);

                var bindingDown = new Binding("ItemsBelowLastFullyVisibleItem")
                {
                    Source = this,
                    Converter = new System.Windows.Controls.BooleanToVisibilityConverter()
                };
                scrollDownButton.SetBinding(UIElement.VisibilityProperty, bindingDown);
            }
        }
    }
}
