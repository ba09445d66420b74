/*
 * Displays a ColorList in a chosen Orientation, with a Transform property that also shifts the
 * control sideways during layout. On each arrange pass, it maps a unit-wide rectangle through the
 * Transform and uses the left edge of the result as the control's left margin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ColorKey
{
	/// <summary>
	/// Interaction logic for ColorKey.xaml
	/// </summary>
	public partial class ColorKey : UserControl
   {
      public static readonly DependencyProperty ColorListProperty =
         DependencyProperty.Register("ColorList", typeof(ColorList), typeof(ColorKey));
      public static readonly DependencyProperty OrientationProperty =
         DependencyProperty.Register("Orientation", typeof(Orientation), typeof(ColorKey));
      /// <summary>
      /// Defaults to the identity transform, which leaves the left margin at 0.
      /// </summary>
      public static readonly DependencyProperty TransformProperty =
         DependencyProperty.Register("Transform", typeof(Transform), typeof(ColorKey),
         new FrameworkPropertyMetadata(Transform.Identity, FrameworkPropertyMetadataOptions.AffectsRender));

      /// <summary>
      /// The ColorList to be displayed in this ColorKey.
      /// </summary>
      [System.ComponentModel.Category("Common Properties"),
      System.ComponentModel.Description("The ColorList to be displayed in this ColorKey.")]
      public ColorList ColorList
      {
         get { return (ColorList)GetValue(ColorListProperty); }
         set { SetValue(ColorListProperty, value); }
      }

      /// <summary>
      /// The Orientation of this ColorKey.
      /// </summary>
      [System.ComponentModel.Category("Common Properties"),
      System.ComponentModel.Description("The Orientation of this ColorKey.")]
      public Orientation Orientation
      {
         get { return (Orientation)GetValue(OrientationProperty); }
         set { SetValue(OrientationProperty, value); }
      }

      public Transform Transform
      {
         get { return (Transform)GetValue(TransformProperty); }
         set { SetValue(TransformProperty, value); }
      }

      #region Constructors

      public ColorKey()
      {
         InitializeComponent();
      }

      #endregion

		/// <summary>
		/// Example: a translate of 30 along x maps the rectangle's left edge to 30 and gives a left
		/// margin of 30, while a result left of 0 is clamped to 0.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
         var p = Transform.TransformBounds(new Rect(0, 0, 1, 0));
      
         // A NaN left edge leaves the current margin unchanged.
         if (!double.IsNaN(p.Left))
         {
            this.Margin = new Thickness(Math.Max(p.Left, 0), 0, 0, 0);
         }

			return base.ArrangeOverride(arrangeBounds);
		}
	}
}
