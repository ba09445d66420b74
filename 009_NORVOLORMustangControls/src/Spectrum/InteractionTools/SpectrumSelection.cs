/*
 * Holds a selected spectrum rectangle as energy bounds on X and counts bounds on Y. Each bound
 * raises a change notification only when its value actually changes.
 */
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class SpectrumSelection : NotificationBase
{
	private double minimumEnergy;

	private double maximumEnergy;

	private double minimumCounts;

	private double maximumCounts;

	/// <summary>
	/// No ordering between minimum and maximum is enforced here. SwipeSelectionTool supplies
	/// ordered values.
	/// </summary>
	public double MinimumEnergy
	{
		get
		{
			return minimumEnergy;
		}
		set
		{
			if (minimumEnergy != value)
			{
				minimumEnergy = value;
				RaisePropertyChanged("MinimumEnergy");
			}
		}
	}

	public double MaximumEnergy
	{
		get
		{
			return maximumEnergy;
		}
		set
		{
			if (maximumEnergy != value)
			{
				maximumEnergy = value;
				RaisePropertyChanged("MaximumEnergy");
			}
		}
	}

	public double MinimumCounts
	{
		get
		{
			return minimumCounts;
		}
		set
		{
			if (minimumCounts != value)
			{
				minimumCounts = value;
				RaisePropertyChanged("MinimumCounts");
			}
		}
	}

	public double MaximumCounts
	{
		get
		{
			return maximumCounts;
		}
		set
		{
			if (maximumCounts != value)
			{
				maximumCounts = value;
				RaisePropertyChanged("MaximumCounts");
			}
		}
	}
}
