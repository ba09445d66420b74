/*
 * Bar chart control for the mini-quant results, whose look comes from the default template keyed
 * to its type. Setting Items invalidates two read-only properties whose coerce callbacks compute
 * the axis. ResultPercentLimit finds the largest result percent across all items, rounds it up to
 * a tick grid and stores the tick count in a field. ResultPercentTicks then returns that stored
 * count, so the limit must be coerced before the ticks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	public class QuantHistogram : Control
	{
		#region Dependency Properties

		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.Register("Items", typeof(List<MiniQuantItem>), typeof(QuantHistogram),
			new FrameworkPropertyMetadata(null, OnItemsChanged));

		public static readonly DependencyProperty SpectrumListProperty =
			DependencyProperty.Register("SpectrumList", typeof(MiniQuantSpectrumCollection), typeof(QuantHistogram),
			new FrameworkPropertyMetadata(MiniQuantSpectrumCollection.Empty));

		public static readonly DependencyProperty ResultLegendTextProperty =
			DependencyProperty.Register("ResultLegendText", typeof(string), typeof(QuantHistogram),
			new FrameworkPropertyMetadata("Weight %"));

		private static readonly DependencyPropertyKey ResultPercentLimitPropertyKey =
			DependencyProperty.RegisterReadOnly("ResultPercentLimit", typeof(int), typeof(QuantHistogram),
			new FrameworkPropertyMetadata(null, CoerceResultPercentLimit));
		public static readonly DependencyProperty ResultPercentLimitProperty =
			ResultPercentLimitPropertyKey.DependencyProperty;

		private static readonly DependencyPropertyKey ResultPercentTicksPropertyKey =
			DependencyProperty.RegisterReadOnly("ResultPercentTicks", typeof(int), typeof(QuantHistogram),
			new FrameworkPropertyMetadata(null, CoerceResultPercentTicks));
		public static readonly DependencyProperty ResultPercentTicksProperty =
			ResultPercentTicksPropertyKey.DependencyProperty;

		public IList<MiniQuantItem> Items
		{
			get { return (List<MiniQuantItem>)this.GetValue(ItemsProperty); }
			set { this.SetValue(ItemsProperty, value); }
		}

		public MiniQuantSpectrumCollection SpectrumList
		{
			get => (MiniQuantSpectrumCollection)this.GetValue(SpectrumListProperty);
			set { this.SetValue(SpectrumListProperty, value); }
		}

		public string ResultLegendText
		{
			get { return (string)this.GetValue(ResultLegendTextProperty); }
			set { this.SetValue(ResultLegendTextProperty, value); }
		}

		public int ResultPercentLimit
		{
			get => (int)this.GetValue(ResultPercentLimitProperty);
		}
		public int ResultPercentTicks
		{
			get => (int)this.GetValue(ResultPercentTicksProperty);
		}

		/// <summary>
		/// Invalidates the limit first because its coercion sets numberOfTicks, which the ticks
		/// coercion only reads; in the reverse order the ticks would show the count from the
		/// previous Items.
		/// </summary>
		public static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.InvalidateProperty(ResultPercentLimitProperty);
			d.InvalidateProperty(ResultPercentTicksProperty);
		}

		/// <summary>
		/// Starts with ticks 10 wide and enough of them to reach the maximum. While there are more
		/// than 10, it halves the count (rounding up) and doubles the tick width. A maximum of 63.4
		/// gives 7 ticks and a limit of 70, and 100 gives 10 ticks and 100. For 250, the 25 ticks
		/// become 13 at width 20 and then 7 at width 40, for a limit of 280. An all-zero result
		/// gives a limit of 0.
		/// </summary>
		private int CalcResultPercentLimit()
		{
			if (this.Items == null || this.Items.Count == 0)
				return 0;

			double maxValue = 0;

			foreach (var item in this.Items)
			{
				foreach (var result in item.ResultPercents)
				{
					if (result > maxValue)
						maxValue = result;
				}
			}

			this.numberOfTicks = 0;
			int unit = 10;

			if (maxValue % (double)unit == 0)
				this.numberOfTicks = (int)maxValue / unit;
			else
				this.numberOfTicks = (int)(maxValue / unit) + 1;

			while (this.numberOfTicks > 10)
			{
				if ((this.numberOfTicks % 2) == 0)
				{
					this.numberOfTicks = this.numberOfTicks / 2;
				}
				else
				{
					this.numberOfTicks = this.numberOfTicks / 2 + 1;
				}

				unit = unit * 2;
			}

			return unit * this.numberOfTicks;
		}

		/// <summary>
		/// Shared between the two coercions and written only inside CalcResultPercentLimit.
		/// </summary>
		private int numberOfTicks;
		public static object CoerceResultPercentLimit(DependencyObject d, object baseValue)
		{
			var chart = d as QuantHistogram;
			if (chart == null)
				return baseValue;

			return chart.CalcResultPercentLimit();
		}

		public static object CoerceResultPercentTicks(DependencyObject d, object baseValue)
		{
			var chart = d as QuantHistogram;
			if (chart == null)
				return baseValue;

			return chart.numberOfTicks;
		}

		#endregion

		static QuantHistogram()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(QuantHistogram),
				new FrameworkPropertyMetadata(typeof(QuantHistogram)));
		}
	}

}
