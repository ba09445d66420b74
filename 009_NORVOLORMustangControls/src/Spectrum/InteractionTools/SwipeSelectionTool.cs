/*
 * Selects a rectangle of the spectrum by dragging and hands each stage to a pluggable strategy.
 * The strategy gets a back-reference to the tool, subscribes to the viewer alongside it and
 * supplies the cursor. It is told when SelectedRegion is replaced and when a left release occurs.
 * A press creates a zero-size SpectrumSelection at the press point, moves stretch it to the
 * cursor, and the release applies the last position before completing.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.Spectrum.InteractionTools;

public class SwipeSelectionTool : InteractionTool
{
	private ISelectionStrategy selectionStrategy;

	private SpectrumSelection selectedRegion;

	private bool dragging;

	private Point start;

	private Point end;

	public SwipeSelectionTool(ISelectionStrategy selectionStrategy)
	{
		if (selectionStrategy == null)
		{
			throw new ArgumentNullException("selectionStrategy", "selectionStrategy is null.");
		}
		this.selectionStrategy = selectionStrategy;
		this.selectionStrategy.SetSelectionTool(this);
		// The cursor is re-read from the strategy whenever the strategy reports a change.
		this.selectionStrategy.CursorChanged += delegate
		{
			UpdateCursor();
		};
		UpdateCursor();
	}

	private void UpdateCursor()
	{
		base.Cursor = selectionStrategy.Cursor;
	}

	protected override void SubscribeToViewerEvents()
	{
		base.SubscribeToViewerEvents();
		selectionStrategy.SubscribeToViewerEvents(base.SpectrumViewer);
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			spectrumViewer.MouseLeftButtonDown += OnViewerMouseLeftButtonDown;
			spectrumViewer.MouseLeftButtonUp += OnViewerMouseLeftButtonUp;
			spectrumViewer.MouseMove += OnViewerMouseMove;
		}
	}

	protected override void UnsubscribeFromViewerEvents()
	{
		base.UnsubscribeFromViewerEvents();
		selectionStrategy.UnsubscribeFromViewerEvents();
		ISpectrumViewer spectrumViewer = base.SpectrumViewer;
		if (spectrumViewer != null)
		{
			spectrumViewer.MouseLeftButtonDown -= OnViewerMouseLeftButtonDown;
			spectrumViewer.MouseLeftButtonUp -= OnViewerMouseLeftButtonUp;
			spectrumViewer.MouseMove -= OnViewerMouseMove;
		}
	}

	public SpectrumSelection SelectedRegion
	{
		get
		{
			return selectedRegion;
		}
		set
		{
			// Compared by reference. The strategy receives both the old and the new region.
			if (selectedRegion != value)
			{
				SpectrumSelection spectrumSelection = selectedRegion;
				selectedRegion = value;
				selectionStrategy.OnSelectedRegionChanged(spectrumSelection, value);
			}
		}
	}

	private void OnViewerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (base.SpectrumViewer != null)
		{
			start = new Point(GetXValue(e), GetYValue(e));
			end = start;
			// Every press replaces the region, so the strategy sees the old-to-new change before
			// any bounds are set.
			SelectedRegion = new SpectrumSelection();
			CalculateSelectedRectangle();
			CaptureMouse();
			dragging = true;
		}
	}

	private void OnViewerMouseMove(object sender, MouseEventArgs e)
	{
		if (base.SpectrumViewer != null && dragging)
		{
			end = new Point(GetXValue(e), GetYValue(e));
			CalculateSelectedRectangle();
		}
	}

	private void OnViewerMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		// Applies the release point first. This has an effect only while a drag is active.
		OnViewerMouseMove(sender, e);
		dragging = false;
		ReleaseMouse();
		// Reached on every left release the viewer reports, even without a preceding press.
		selectionStrategy.OnSelectionComplete();
	}

	/// <summary>
	/// Orders the corners. Dragging from (3.0, 900) to (1.0, 100) gives energy 1.0 to 3.0 and
	/// counts 100 to 900.
	/// </summary>
	private void CalculateSelectedRectangle()
	{
		SpectrumSelection spectrumSelection = SelectedRegion;
		if (spectrumSelection != null)
		{
			spectrumSelection.MinimumEnergy = Math.Min(start.X, end.X);
			spectrumSelection.MaximumEnergy = Math.Max(start.X, end.X);
			spectrumSelection.MinimumCounts = Math.Min(start.Y, end.Y);
			spectrumSelection.MaximumCounts = Math.Max(start.Y, end.Y);
		}
	}
}
