using System.Windows;
using System.Windows.Controls;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    /// <summary>
    /// Derived column definition class that supports collapsing columns by setting the VisibilityCollapse property to true.
    /// </summary>
    /// <remarks>Yes, you can just set visibility on the column content, but then you'll have a column taking up space, but having no
    /// content - i.e. not doing what you want</remarks>
    public class ColumnDefinitionExtended : ColumnDefinition
    {
        /// <summary>
        /// Both coercions are attached to the inherited Width and MinWidth, so any value set on
        /// them is still forced to zero while the column is hidden.
        /// </summary>
        static ColumnDefinitionExtended()
        {
            ColumnDefinition.WidthProperty.OverrideMetadata(typeof(ColumnDefinitionExtended), new FrameworkPropertyMetadata(new GridLength(1, GridUnitType.Star), null, CoerceWidth));
            ColumnDefinition.MinWidthProperty.OverrideMetadata(typeof(ColumnDefinitionExtended), new FrameworkPropertyMetadata(0.0, null, CoerceMinWidth));
        }

        /// <summary>
        /// Despite its name, true means the column is shown and false collapses it; it defaults to
        /// true.
        /// </summary>
        public static readonly DependencyProperty VisibilityCollapseProperty =
                    DependencyProperty.Register("VisibilityCollapse", typeof(bool), typeof(ColumnDefinitionExtended), new PropertyMetadata(true, OnVisibilityCollapseChanged));
        public bool VisibilityCollapse
        {
            get { return (bool)GetValue(VisibilityCollapseProperty); }
            set { SetValue(VisibilityCollapseProperty, value); }
        }


        /// <summary>
        /// Coercion only runs when the coerced property changes, so both widths are re-coerced here
        /// to apply or undo the collapse.
        /// </summary>
        private static void OnVisibilityCollapseChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            //Coerce value after VisibilityCollapse has changed value.
            obj.CoerceValue(ColumnDefinition.WidthProperty);
            obj.CoerceValue(ColumnDefinition.MinWidthProperty);
        }

        /// <summary>
        /// The width set on the column is kept as the underlying value and comes back when
        /// VisibilityCollapse returns to true.
        /// </summary>
        private static object CoerceWidth(DependencyObject obj, object value)
        {
            if (((ColumnDefinitionExtended)obj).VisibilityCollapse)
            {
                return value;
            }
            else
            {
                return new GridLength(0);
            }
        }

        private static object CoerceMinWidth(DependencyObject obj, object value)
        {
            if (((ColumnDefinitionExtended)obj).VisibilityCollapse)
            {
                return value;
            }
            else
            {
                return 0.0;
            }
        }
    }
}
