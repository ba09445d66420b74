/*
 * Code-behind for a working-distance indicator, exposing dependency properties that its XAML binds
 * to. These are a current and a recommended distance, a relative position to the target, and one
 * brush for each off, near and on-target state. Setting RecommendedValue derives the read-only
 * MaximumValue as twice that value, so the recommended point sits at the middle of the scale. The
 * logic here is limited to storing values and that one derivation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Mustang.DetectorControl.WorkingDistance;

namespace NORVOLOR.Mustang.Controls.RateMeter
{
    /// <summary>
    /// Interaction logic for WorkingDistance.xaml
    /// </summary>
    public partial class WorkingDistance : UserControl
    {
        public WorkingDistance()
        {
            InitializeComponent();
            // Only layoutRoot gets this control as its DataContext, so inner bindings reach the
            // properties below. The UserControl's own DataContext is still inherited from its
            // parent.
            this.layoutRoot.DataContext = this;
        }

        /// <summary>
        /// CurrentValue has no change callback, so changing it never alters MaximumValue.
        /// </summary>
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(
            nameof(CurrentValue),
            typeof(double),
            typeof(WorkingDistance),
            new PropertyMetadata(0.0));

        public double CurrentValue
        {
            get => (double)this.GetValue(CurrentValueProperty);
            set => this.SetValue(CurrentValueProperty, value);
        }

        public static readonly DependencyProperty RecommendedValueProperty = DependencyProperty.Register(
            nameof(RecommendedValue),
            typeof(double),
            typeof(WorkingDistance),
            new PropertyMetadata(0.0, RecommendedValuePropertyChanged));

        public double RecommendedValue
        {
            get => (double)this.GetValue(RecommendedValueProperty);
            set => this.SetValue(RecommendedValueProperty, value);
        }

        /// <summary>
        /// Example: setting RecommendedValue to 50 makes MaximumValue 100. The callback only runs
        /// on a change, so while RecommendedValue keeps its default of 0, MaximumValue stays at its
        /// own default of 0.
        /// </summary>
        private static void RecommendedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wd = (WorkingDistance)d;
            wd.MaximumValue = wd.RecommendedValue * 2.0;
        }

        /// <summary>
        /// MaximumValue is written through this key by the RecommendedValue callback, since the CLR
        /// setter below is private.
        /// </summary>
        public static readonly DependencyPropertyKey MaximumValuePropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(MaximumValue),
            typeof(double),
            typeof(WorkingDistance),
            new PropertyMetadata(0.0));

        public double MaximumValue
        {
            get => (double)this.GetValue(MaximumValuePropertyKey.DependencyProperty);
            private set => this.SetValue(MaximumValuePropertyKey, value);
        }

        /// <summary>
        /// The default is OnTarget, so a control with no bound position shows the on-target state.
        /// </summary>
        public static readonly DependencyProperty RelativePositionProperty = DependencyProperty.Register(
            nameof(RelativePosition),
            typeof(RelativePositionToTarget),
            typeof(WorkingDistance),
            new PropertyMetadata(RelativePositionToTarget.OnTarget));

        public RelativePositionToTarget RelativePosition
        {
            get => (RelativePositionToTarget)this.GetValue(RelativePositionProperty);
            set => this.SetValue(RelativePositionProperty, value);
        }

        /// <summary>
        /// The three position brushes default to red, orange and green for off, near and on target.
        /// Nothing in this class chooses between them, so they only take effect through bindings
        /// that read them.
        /// </summary>
        public static readonly DependencyProperty RelativePositionOffTargetBrushProperty = DependencyProperty.Register(
            nameof(RelativePositionOffTargetBrush),
            typeof(Brush),
            typeof(WorkingDistance),
            new PropertyMetadata(Brushes.Red));

        public Brush RelativePositionOffTargetBrush
        {
            get => (Brush)this.GetValue(RelativePositionOffTargetBrushProperty);
            set => this.SetValue(RelativePositionOffTargetBrushProperty, value);
        }

        public static readonly DependencyProperty RelativePositionNearTargetBrushProperty = DependencyProperty.Register(
            nameof(RelativePositionNearTargetBrush),
            typeof(Brush),
            typeof(WorkingDistance),
            new PropertyMetadata(Brushes.Orange));

        public Brush RelativePositionNearTargetBrush
        {
            get => (Brush)this.GetValue(RelativePositionNearTargetBrushProperty);
            set => this.SetValue(RelativePositionNearTargetBrushProperty, value);
        }

        public static readonly DependencyProperty RelativePositionOnTargetBrushProperty = DependencyProperty.Register(
            nameof(RelativePositionOnTargetBrush),
            typeof(Brush),
            typeof(WorkingDistance),
            new PropertyMetadata(Brushes.Green));

        public Brush RelativePositionOnTargetBrush
        {
            get => (Brush)this.GetValue(RelativePositionOnTargetBrushProperty);
            set => this.SetValue(RelativePositionOnTargetBrushProperty, value);
        }
    }
}
