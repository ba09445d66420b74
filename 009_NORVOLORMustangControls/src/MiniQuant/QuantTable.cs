/*
 * Table control for the mini-quant results, styled by the default template keyed to its type.
 * QauntTableDisplayIndices fixes three result slots (spectrum 0, compare 1, match 2).
 * MiniQuantItem's text properties and the positions in SpectrumList both use these slots, so row
 * values and column colours line up. Each of the three read-only brush properties is computed only
 * by its coerce callback from the spectrum at its slot, and changing SpectrumList re-runs all
 * three coercions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	/// <summary>
	/// The slot order here has to match the order of spectra in SpectrumList and of values in each
	/// item's result and sigma lists, since both are read by the same index.
	/// </summary>
	internal static class QauntTableDisplayIndices
	{
		public static int SpectrumResult { get => 0; }
		public static int CompareResult { get => 1; }
		public static int MatchResult { get => 2; }
	}

	public class QuantTable : Control
	{
		#region Properties

		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register("Items", typeof(List<MiniQuantItem>), typeof(QuantTable));

		public static readonly DependencyProperty SpectrumListProperty =
			DependencyProperty.Register("SpectrumList", typeof(MiniQuantSpectrumCollection), typeof(QuantTable),
			new FrameworkPropertyMetadata(MiniQuantSpectrumCollection.Empty, new PropertyChangedCallback(OnSpectrumListChanged)));

		private static readonly DependencyPropertyKey SpectrumBrushPropertyKey =
			DependencyProperty.RegisterReadOnly("SpectrumBrush", typeof(Brush), typeof(QuantTable),
			new FrameworkPropertyMetadata(Brushes.Transparent, null, new CoerceValueCallback(CoerceSpectrumBrushValue)));
		public static readonly DependencyProperty SpectrumBrushProperty =
			SpectrumBrushPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey CompareSpectrumBrushPropertyKey =
			DependencyProperty.RegisterReadOnly("CompareSpectrumBrush", typeof(Brush), typeof(QuantTable),
			new FrameworkPropertyMetadata(Brushes.Transparent, null, new CoerceValueCallback(CoerceCompareSpectrumBrushValue)));

		public static readonly DependencyProperty CompareSpectrumBrushProperty =
			CompareSpectrumBrushPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey MatchBrushPropertyKey =
			DependencyProperty.RegisterReadOnly("MatchBrush", typeof(Brush), typeof(QuantTable),
			new FrameworkPropertyMetadata(Brushes.Transparent, null, new CoerceValueCallback(CoerceMatchBrushValue)));

		public static readonly DependencyProperty MatchBrushProperty =
			MatchBrushPropertyKey.DependencyProperty;

		public static readonly DependencyProperty ResultHeaderTextProperty =
			DependencyProperty.Register("ResultHeaderText", typeof(string), typeof(QuantTable),
			new FrameworkPropertyMetadata("wt%"));

		public IList<MiniQuantItem> Items
		{
			get => (List<MiniQuantItem>)this.GetValue(ItemsProperty);
			set => this.SetValue(ItemsProperty, value);
		}
		public MiniQuantSpectrumCollection SpectrumList
		{
			get => (MiniQuantSpectrumCollection)this.GetValue(SpectrumListProperty);
			set => this.SetValue(SpectrumListProperty, value);
		}
		private static void OnSpectrumListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			QuantTable resultTbl = (QuantTable)d;
			resultTbl.OnSpectrumListChanged(e);
		}
		/// <summary>
		/// Re-coerces each brush because their values come from SpectrumList and are never set
		/// directly. The method is virtual so derived controls can extend the reaction.
		/// </summary>
		protected virtual void OnSpectrumListChanged(DependencyPropertyChangedEventArgs e)
		{
			this.CoerceValue(SpectrumBrushProperty);
			this.CoerceValue(CompareSpectrumBrushProperty);
			this.CoerceValue(MatchBrushProperty);
		}

		public Brush SpectrumBrush
		{
			get => (Brush)this.GetValue(SpectrumBrushProperty);
		}
		/// <summary>
		/// Returns the brush of the spectrum at slot 0, or Transparent when the list is empty; the
		/// incoming value is returned only if the object is not a QuantTable. With two spectra,
		/// this brush and the compare brush take their colours while MatchBrush stays Transparent.
		/// </summary>
		private static object CoerceSpectrumBrushValue(DependencyObject d, object value)
		{
			var spec = d as QuantTable;
			if (spec == null)
				return value;

			if (spec.SpectrumList.Count <= QauntTableDisplayIndices.SpectrumResult)
				return Brushes.Transparent;

			return spec.SpectrumList[QauntTableDisplayIndices.SpectrumResult].Brush;
		}
		public Brush CompareSpectrumBrush
		{
			get => (Brush)this.GetValue(CompareSpectrumBrushProperty);
		}
		/// <summary>
		/// Same rule for slot 1: a list with fewer than two spectra leaves the compare column
		/// Transparent.
		/// </summary>
		private static object CoerceCompareSpectrumBrushValue(DependencyObject d, object value)
		{
			var spec = d as QuantTable;
			if (spec == null)
				return value;

			if (spec.SpectrumList.Count <= QauntTableDisplayIndices.CompareResult)
				return Brushes.Transparent;

			return spec.SpectrumList[QauntTableDisplayIndices.CompareResult].Brush;
		}

		public Brush MatchBrush
		{
			get => (Brush)this.GetValue(MatchBrushProperty);
		}
		/// <summary>
		/// Slot 2 needs at least three spectra; otherwise the brush is Transparent.
		/// </summary>
		private static object CoerceMatchBrushValue(DependencyObject d, object value)
		{
			var spec = d as QuantTable;
			if (spec == null)
				return value;

			if (spec.SpectrumList.Count <= QauntTableDisplayIndices.MatchResult)
				return Brushes.Transparent;

			return spec.SpectrumList[QauntTableDisplayIndices.MatchResult].Brush;
		}
		public string ResultHeaderText
		{
			get => (string)this.GetValue(ResultHeaderTextProperty);
			set => this.SetValue(ResultHeaderTextProperty, value);
		}

		#endregion

		/// <summary>
		/// Points the default style key at this type so WPF looks up its template in the theme
		/// resources.
		/// </summary>
		static QuantTable()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(QuantTable), new FrameworkPropertyMetadata(typeof(QuantTable)));
		}
	}
}
