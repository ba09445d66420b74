/*
 * Binds one element of a thin-film layer: its name, whether a concentration is shown, and the
 * result as text already formatted by the caller.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	public class ThinFilmMiniQuantItem : NotificationBase
	{
		private string elementName;
		public string ElementName
		{
			get
			{
				return this.elementName;
			}
			// Unlike the other setters, this one raises the event even when the value is
			// unchanged.
			set
			{
				this.elementName = value;
				this.RaisePropertyChanged(nameof(this.ElementName));
			}
		}

		private bool showConcentration = false;
		public bool ShowConcentration
		{
			get => this.showConcentration;
			set
			{
				if (this.showConcentration != value)
				{
					this.showConcentration = value;
					this.RaisePropertyChanged(nameof(this.ShowConcentration));
				}
			}
		}

		private string resultFractionText;
		public string ResultFractionText
		{
			get => this.resultFractionText;
			set
			{
				if (this.resultFractionText != value)
				{
					this.resultFractionText = value;
					this.RaisePropertyChanged(nameof(this.ResultFractionText));
				}
			}
		}
	}
}
