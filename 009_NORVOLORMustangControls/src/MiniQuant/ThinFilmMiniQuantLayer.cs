/*
 * Binds one thin-film layer as a name plus the sequence of its element rows, each a
 * ThinFilmMiniQuantItem.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.MiniQuant
{
	public class ThinFilmMiniQuantLayer : NotificationBase
	{
		private string layerName;
		public string LayerName
		{
			get
			{
				return this.layerName;
			}
			set
			{
				if (this.layerName != value)
				{
					this.layerName = value;
					this.RaisePropertyChanged(nameof(this.LayerName));
				}
			}
		}

		private IEnumerable<ThinFilmMiniQuantItem> elements;
		public IEnumerable<ThinFilmMiniQuantItem> Elements
		{
			get => this.elements;
			// Compares by reference, so assigning a new sequence notifies even when its contents
			// are equal, while changes inside the same sequence do not.
			set
			{
				if (!object.ReferenceEquals(this.elements, value))
				{
					this.elements = value;
					this.RaisePropertyChanged(nameof(this.Elements));
				}
			}
		}
	}
}
