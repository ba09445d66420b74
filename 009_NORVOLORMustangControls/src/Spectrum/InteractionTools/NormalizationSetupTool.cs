/*
 * Adds double-click normalization on top of pan and zoom. A double left click at a non-negative X
 * value turns normalization on at that energy with a zero window width, and lets the alternate Y
 * axis autoscale. The vertical-resize cursor set in the constructor stays because the cursor
 * update is overridden to do nothing.
 */
using System.Windows.Input;
using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Remote.Controls;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public sealed class NormalizationSetupTool : PanZoomTool
{
	public NormalizationSetupTool()
	{
		base.Cursor = Cursors.SizeNS;
	}

	/// <summary>
	/// Hooks the concrete SpectrumViewer in addition to the inherited handlers, so a viewer of any
	/// other ISpectrumViewer type keeps pan and zoom but gets no normalization.
	/// </summary>
	protected override void SubscribeToViewerEvents()
	{
		base.SubscribeToViewerEvents();
		SpectrumViewer spectrumViewer = base.SpectrumViewer as SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		spectrumViewer.MouseLeftButtonDown += OnSpectrumViewerMouseLeftButtonDown;
	}

	protected override void UnsubscribeFromViewerEvents()
	{
		base.UnsubscribeFromViewerEvents();
		SpectrumViewer spectrumViewer = base.SpectrumViewer as SpectrumViewer;
		if (spectrumViewer == null)
		{
			return;
		}
		spectrumViewer.MouseLeftButtonDown -= OnSpectrumViewerMouseLeftButtonDown;
	}

	private void OnSpectrumViewerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (e.ClickCount == 2)
		{
			ISpectrumViewer spectrumViewer = base.SpectrumViewer;
			if (spectrumViewer != null)
			{
				double xValue = base.GetXValue(e);
				// A negative X value is ignored, so no settings change.
				if (!(xValue < 0.0))
				{
					spectrumViewer.AltYAxis.IsAutoScaleEnabled = true;
					spectrumViewer.IsNormalizationEnabled = true;
					spectrumViewer.NormalizationEnergy = xValue;
					spectrumViewer.NormalizationWindowWidth = 0.0;
				}
			}
		}
	}

	protected override void UpdateCursor()
	{
	}
}
