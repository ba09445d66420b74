/*
 * Holds one element's row of quantification results for binding in the mini-quant views, and
 * raises change notifications through NotificationBase. Result percents and sigmas are lists
 * indexed by the slots in QauntTableDisplayIndices (0 spectrum, 1 compare, 2 match), and five
 * read-only text properties format those slots when they are read. Area and AreaSigma feed
 * HasPoorStatistics, which together with HighlightPoorStatistics decides ElementColor. The setters
 * of the lists, the area values and the flags also raise the names of the derived properties that
 * read them, so bindings to those derived values refresh.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	public class MiniQuantItem : NotificationBase
	{
		private string element;
		public string Element
		{
			get
			{
				return this.element;
			}
			set
			{
				this.element = value;
				base.RaisePropertyChanged("Element");
			}
		}
		private bool isFixed = false;
		public bool IsFixedListElement
		{
			get
			{
				return this.isFixed;
			}
			set
			{
				this.isFixed = value;
				base.RaisePropertyChanged("IsFixedListElement");
			}
		}
		private bool isPrimaryResultWDS = false;
		public bool IsPrimaryResultWDS
		{
			get
			{
				return this.isPrimaryResultWDS;
			}
			set
			{
				this.isPrimaryResultWDS = value;
				base.RaisePropertyChanged("IsPrimaryResultWDS");
			}
		}
		private bool isSecondaryResultWDS = false;
		public bool IsSecondaryResultWDS
		{
			get
			{
				return this.isSecondaryResultWDS;
			}
			set
			{
				this.isSecondaryResultWDS = value;
				base.RaisePropertyChanged("IsSecondaryResultWDS");
			}
		}
		private bool isSingleResultWDS = false;
		public bool IsSingleResultWDS
		{
			get
			{
				return this.isSingleResultWDS;
			}
			set
			{
				this.isSingleResultWDS = value;
				base.RaisePropertyChanged("IsSingleResultWDS");
			}
		}

		/// <summary>
		/// Replacing the list raises every text property, including the ones that read only Sigmas,
		/// because the notifications are not split by source. Edits made inside the same list
		/// instance raise nothing.
		/// </summary>
		private IList<double> resultPercents;
		public IList<double> ResultPercents
		{
			get
			{
				return this.resultPercents;
			}
			set
			{
				this.resultPercents = value;
				base.RaisePropertyChanged("ResultPercents");
				base.RaisePropertyChanged("ResultPercentText");
				base.RaisePropertyChanged("SigmaText");
				base.RaisePropertyChanged("CompareResultPercentText");
				base.RaisePropertyChanged("CompareSigmaText");
				base.RaisePropertyChanged("MatchResultText");
			}
		}
		private IList<double> sigmas;
		public IList<double> Sigmas
		{
			get
			{
				return this.sigmas;
			}
			set
			{
				this.sigmas = value;
				base.RaisePropertyChanged("Sigmas");
				base.RaisePropertyChanged("ResultPercentText");
				base.RaisePropertyChanged("SigmaText");
				base.RaisePropertyChanged("CompareResultPercentText");
				base.RaisePropertyChanged("CompareSigmaText");
				base.RaisePropertyChanged("MatchResultText");
			}
		}

		private bool isCombinedElement = false;
		public bool IsCombinedElement
		{
			get => this.isCombinedElement;
			set
			{
				// Guarded by an equality check, so assigning the same value raises no events; Area
				// and AreaSigma follow the same pattern.
				if (this.isCombinedElement != value)
				{
					this.isCombinedElement = value;
					this.RaisePropertyChanged(nameof(this.IsCombinedElement));
					this.RaisePropertyChanged(nameof(this.HasPoorStatistics));
					this.RaisePropertyChanged(nameof(this.ElementColor));
				}
			}
		}

		private double area;
		public double Area
		{
			get => this.area;
			set
			{
				if (this.area != value)
				{
					this.area = value;
					this.RaisePropertyChanged(nameof(this.Area));
					this.RaisePropertyChanged(nameof(this.HasPoorStatistics));
					this.RaisePropertyChanged(nameof(this.ElementColor));
				}
			}
		}

		private double areaSigma;
		public double AreaSigma
		{
			get => this.areaSigma;
			set
			{
				if (this.areaSigma != value)
				{
					this.areaSigma = value;
					this.RaisePropertyChanged(nameof(this.AreaSigma));
					this.RaisePropertyChanged(nameof(this.HasPoorStatistics));
					this.RaisePropertyChanged(nameof(this.ElementColor));
				}
			}
		}

		/// <summary>
		/// True when the sigma exceeds a tenth of the area, that is, a relative error above 10%.
		/// For example, area 500 with sigma 60 gives 600 &gt; 500 and counts as poor, while sigma
		/// 50 gives 500, which is not greater, and does not. Combined elements are never flagged.
		/// </summary>
		public bool HasPoorStatistics
		{
			get => !this.IsCombinedElement && 10 * this.areaSigma > this.area;
		}
		/// <summary>
		/// Red only when the statistics are poor and highlighting is switched on; otherwise white.
		/// </summary>
		public Brush ElementColor
		{
			get
			{
				if (this.HasPoorStatistics && this.highlightPoorStatistics)
					return Brushes.Red;

				return Brushes.White;
			}
		}

		public string ResultPercentText
		{
			get => FormatResultPercentSigma(this.resultPercents, QauntTableDisplayIndices.SpectrumResult, this.ShowHighPrecision);
		}

		public string SigmaText
		{
			get => FormatResultPercentSigma(this.sigmas, QauntTableDisplayIndices.SpectrumResult, this.ShowHighPrecision);
		}

		public string CompareResultPercentText
		{
			get => FormatResultPercentSigma(this.resultPercents, QauntTableDisplayIndices.CompareResult, this.ShowHighPrecision);
		}
		public string CompareSigmaText
		{
			get => FormatResultPercentSigma(this.sigmas, QauntTableDisplayIndices.CompareResult, this.ShowHighPrecision);
		}

		public string MatchResultText
		{
			get => FormatResultPercentSigma(this.resultPercents, QauntTableDisplayIndices.MatchResult, this.ShowHighPrecision);
		}

		/// <summary>
		/// Read by each text getter at the time it runs; setting it raises no change notification
		/// of its own.
		/// </summary>
		public bool ShowHighPrecision { get; set; }

		private bool highlightPoorStatistics = false;
		public bool HighlightPoorStatistics
		{
			get => this.highlightPoorStatistics;
			set
			{
				if (value != this.highlightPoorStatistics)
				{
					this.highlightPoorStatistics = value;
					this.RaisePropertyChanged(nameof(this.HighlightPoorStatistics));
					this.RaisePropertyChanged(nameof(this.ElementColor));
				}
			}
		}

		/// <summary>
		/// Returns the value at the given slot as text, or an empty string when the list is null,
		/// is too short for the slot, or holds NaN or infinity there. Uses one decimal place by
		/// default and two with high precision, in the current culture: 12.347 becomes 12.3 or
		/// 12.35.
		/// </summary>
		private static string FormatResultPercentSigma(IList<double> items, int index, bool useHighPrecision)
		{
			if (items != null && items.Count > index)
			{
				if (double.IsInfinity(items[index]) || double.IsNaN(items[index]))
					return string.Empty;

				var format = useHighPrecision ? "{0:F2}" : "{0:F1}";
				return string.Format(CultureInfo.CurrentCulture, format, items[index]);
			}

			return string.Empty;
		}
	}
}
