using NORVOLOR.Mustang.Maths;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Visual helper class catering to the needs of PoleFigureSetDrawingVisual.
    /// Handles drawing that emanates from IPoleFigureSet.
    /// </summary>
    internal class PoleFigureSetVisualHelper
    {
        #region Constants
        public const int DrawingSize = 2000;
        #endregion

        #region Private data members
        private IPoleFigureSet poleFigureSet;
        private List<PoleFigureVisualHelper> poleFigureVisualHelpers;
        /// <summary>
        /// AvailableSize is in screen co-ordinates
        /// </summary>
        private Size availableSize;
        #endregion

        #region Public properties

        /// <summary>
        /// Available size in screen co-ordinates
        /// </summary>
        public Size AvailableSize
        {
            get { return availableSize; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs an instance of PoleFigureSetVisualHelper
        /// </summary>
        /// <param name="set">IPoleFigureSet</param>
        /// <param name="fullWidth">Available drawing width to draw across multiple pole figures</param>
        /// <param name="fullHeight">Available drawing height to draw one or more pole figures</param>
        public PoleFigureSetVisualHelper(IPoleFigureSet set, double fullWidth, double fullHeight)
        {
            Initialize(set, fullWidth, fullHeight);
        }

        #endregion


        #region Initialize/Resize
        /// <summary>
        /// Initializes resources used for drawing pole figures
        /// as well as pan/zoom operation
        /// </summary>
        /// <param name="poleFigureSet">IPoleFigureSet</param>
        /// <param name="fullWidth">Available drawing width to draw across multiple pole figures</param>
        /// <param name="fullHeight">Available drawing height to draw one or more pole figures</param>
        public void Initialize(IPoleFigureSet poleFigureSet, double fullWidth, double fullHeight)
        {
            this.poleFigureSet = poleFigureSet;
            Resize(fullWidth, fullHeight);
        }

        /// <summary>
        /// Recalculate availableSize
        /// </summary>
        /// <param name="fullWidth">New available width to draw pole figures</param>
        /// <param name="fullHeight">New available height to draw pole figures</param>
        public void Resize(double fullWidth, double fullHeight)
        {
            int count = poleFigureSet.PoleFigures.Count;
            // Each figure gets an equal share of the full width and the whole height, e.g. 1500
            // wide with 3 figures gives 500 x height per figure. An empty set divides by zero,
            // giving an infinite width instead of an exception.
            availableSize = new Size(fullWidth/count, fullHeight);

            bool createNewList = false;

            // Helpers are created only on the first resize. Later calls reuse them by position, so
            // the set must keep the same number and order of pole figures after that.
            if (null == poleFigureVisualHelpers)
            {
                poleFigureVisualHelpers = new List<PoleFigureVisualHelper>();
                createNewList = true;
            }

            int poleFigureCount = 0;

            foreach (IPoleFigureBase poleFigure in poleFigureSet.PoleFigures)
            {
                if (createNewList)
                {
                    var poleFigureVisualHelper = new PoleFigureVisualHelper(poleFigure, availableSize);
                    // Index is the slot from the left. ReverseInitialScalingTransformation uses it
                    // to subtract Index * slot width when mapping a point back into this figure.
                    poleFigureVisualHelper.Index = poleFigureCount++;
                    poleFigureVisualHelpers.Add(poleFigureVisualHelper);                    
                }
                else
                {
                    // Resize keeps each helper's pan and zoom matrix and only refreshes its slot
                    // size and initial scale, so the view survives a window resize.
                    poleFigureVisualHelpers[poleFigureCount++].Resize(poleFigure, availableSize);
                }
            }
        }

        #endregion

        #region Zooming
        public void DoZoom(Point mousePosition, int mouseWheelDelta)
        {
            // A negative result means the point lies outside every figure, and the wheel event is
            // then ignored.
            int poleFigureIndex = GetIndexOfPoleFigure(mousePosition);
            if (poleFigureIndex >= 0)
            {
                // Any delta that is not negative, including zero, counts as a zoom in. Each call
                // is one step whatever the size of the delta.
                if (mouseWheelDelta < 0)
                {
                    poleFigureVisualHelpers[poleFigureIndex].ZoomOut(mousePosition);
                }
                else
                {
                    poleFigureVisualHelpers[poleFigureIndex].ZoomIn(mousePosition);
                }
            }
        }

        #endregion

        #region Drawing
        /// <summary>
        /// Move offset to have pole figure be drawn adjacent to previous one
        /// Handles multiples of the same visual 
        ///  as well as handling each unique IPoleFigureBase.
        /// </summary>
        /// <param name="xOffset">Offset to draw next pole figure</param>
        public double IncreaseOffsetForNextAdjacentPoleFigure(double xOffset)
        {
            double totalOffset = xOffset;
            if ((null != poleFigureSet) && (null != poleFigureVisualHelpers) && (poleFigureVisualHelpers.Count > 0))
            {
                // Every slot has the same width, so the width of the first helper serves as the
                // step for all of them.
                totalOffset += poleFigureVisualHelpers[0].AvailableSize.Width;
            }
            return totalOffset;
        }

        /// <summary>
        /// Start point to rely reverseTransform to the corresponding pole figure file
        /// </summary>
        /// <param name="pointScaled">The mouse click event point</param>
        /// <returns></returns>
        public Point ReverseTransform(Point pointScaled)
        {
            int poleFigureIndex = GetIndexOfPoleFigure(pointScaled);
            if (poleFigureIndex < 0)
            {
                // A point outside every figure comes back unchanged rather than mapped.
                return pointScaled;
            }
            return poleFigureVisualHelpers[poleFigureIndex].ReverseTransform(pointScaled);
        }

        /// <summary>
        /// @return { @code true } if the available width and height for drawing is both set. Default: { @code false }.
        /// </summary>
        public bool HasValidAvailableSize()
        {
            // This can be false after a resize to zero or when the set has no pole figures.
            return (AvailableSize.Width > 0) && (AvailableSize.Height > 0);
        }

        /// <summary>
        /// Reset the pole figure to the original location without zooming
        /// </summary>
        public void ResetPanZoom()
        {
            // poleFigureVisualHelpers is only built by Resize, which the constructor always calls,
            // so the list exists here.
            foreach (var poleFigureVisualHelper in poleFigureVisualHelpers)
            {
                poleFigureVisualHelper.ResetPanZoom();
            }
        }

        /// <summary>
        /// Check if the pole figure could be reset to the original location without zooming
        /// </summary>
        /// <returns></returns>
        public bool CanResetPanZoom()
        {
            bool canResetPanZoom = false;
            foreach (var poleFigureVisualHelper in poleFigureVisualHelpers)
            {
                // This stops at the first figure that is panned or zoomed. One such figure is
                // enough to allow a reset.
                if (poleFigureVisualHelper.CanResetPanZoom())
                {
                    canResetPanZoom = true;
                    break;
                }
            }

            return canResetPanZoom;
        }

        /// <summary>
        /// Pan
        /// </summary>
        /// <param name="xOffset">x offset</param>
        /// <param name="yOffset">y offset</param>
        public void SetPanOffsets(int indexOfPoleFigure, double xOffset, double yOffset)
        {
            SetPanOffsets(indexOfPoleFigure, new Point(xOffset, yOffset));
        }

        /// <summary>
        /// Pan
        /// </summary>
        /// <param name="indexOfPoleFigure">index of pole figure</param>
        /// <param name="screenDiff">screen diff</param>
        public void SetPanOffsets(int indexOfPoleFigure, Point screenDiff)
        {
            // There is no range check here. The index must come from GetIndexOfPoleFigure or be
            // known to be valid, otherwise the list access throws.
            poleFigureVisualHelpers[indexOfPoleFigure].SetPanningOffsets(screenDiff.X, screenDiff.Y);
        }

        /// <summary>
        /// Returns the index of the PoleFigureVisualHelper corresponding to the currentPosition
        /// </summary>
        /// <param name="position">current mouse position</param>
        /// <returns></returns>
        public int GetIndexOfPoleFigure(Point position)
        {
            int retIndex = -1;
            if (availableSize.Width > 0)
            {
                // The slot comes from the slot width, e.g. with 500-wide slots X = 1230 gives
                // index 2. Negative X between -slotWidth and 0 truncates to 0.
                int index = (int)(position.X / availableSize.Width);
                // Y is compared against the slot width, not the height, so only the square at the
                // top of each slot counts as inside a figure.
                if ((index < poleFigureVisualHelpers.Count) && (position.Y <= availableSize.Width))
                {
                    retIndex = index;
                }
            }
            return retIndex;
        }

        /// <summary>
        /// Draws the polefigures in sequence in the same drawingContext
        /// </summary>
        /// <param name="drawingContext">Used to draw polefigures</param>
        /// <param name="renderSize">The area available for drawing</param>
        /// <param name="poleFigureDisplaySettings">Display Options</param>
        /// <param name="mode">Whether to display contricData or scatteredData</param>
        /// <param name="highlightedOrientation">highlighted orientation which represents the selected point in the data view (grain view, orientation view etc)</param>
        /// <param name="highlightedColor">highlighted color which represents the selected point in the data view (grain view, orientation view etc)</param>
        /// <param name="labelColor">color of the label to display in the pole figure</param>
        /// <param name="fontFamily">font family to render text in pole figure</param>
        /// <param name="fontStyle">font style to render text in pole figure</param>
        /// <param name="fontWeight">font weight to render text in pole figure</param>
        /// <param name="fontStretch">font stretch to render text in pole figure</param>
        /// <param name="fontSize">font size to render text in pole figure</param>
        public void Draw(DrawingContext drawingContext, Size renderSize, IPoleFigureDisplaySettings poleFigureDisplaySettings,
                        PoleFigureDataDisplayMode mode, Data.Ebsd.Euler highlightedOrientation,
                        Color highlightedColor, Color labelColor,
                        FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight,
                        FontStretch fontStretch, double fontSize)
        {
            //Synchronization issues between IPoleFigureBase.DrawingSize and AvailableSize
            if (null != poleFigureVisualHelpers)
            {
                double xOffset = 0;
                foreach (var poleFigureVisualHelper in poleFigureVisualHelpers)
                {
                    // The first figure is drawn at the origin, so it pushes no translation. Every
                    // push below must be matched by a pop in the same order, or later figures
                    // inherit stray transforms.
                    if (0 != xOffset)
                    {
                        drawingContext.PushTransform(new TranslateTransform(xOffset, 0));
                    }
                    // The scale maps the figure's own drawing coordinates onto its screen slot.
                    // Everything the helper draws, labels included, sits inside this scale.
                    drawingContext.PushTransform(new ScaleTransform(poleFigureVisualHelper.InitialScaleFactor, poleFigureVisualHelper.InitialScaleFactor));
                    poleFigureVisualHelper.Draw(drawingContext, poleFigureDisplaySettings, AvailableSize, mode, highlightedOrientation, highlightedColor, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                    drawingContext.Pop();
                    if (0 != xOffset)
                    {
                        drawingContext.Pop();
                    }
                    // After the loop xOffset is the total width of all slots. The contour scale
                    // starts there.
                    xOffset = IncreaseOffsetForNextAdjacentPoleFigure(xOffset);
                }

                // The colour scale only makes sense for contoured data. Scattered data draws no
                // key.
                if ((mode == PoleFigureDataDisplayMode.ContouredData) && (poleFigureVisualHelpers.Count > 0))
                {
                    DrawContourScale(drawingContext, renderSize, xOffset, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                }
            }
        }

        /// <summary>
        /// Draws the contour scale along the right edge
        /// </summary>
        /// <param name="drawingContext">Used to draw polefigures</param>
        /// <param name="xOffset">Available xOffset for scale</param>
        /// <param name="labelColor">color of the label to display in the pole figure</param>
        /// <param name="fontFamily">font family to render text in pole figure</param>
        /// <param name="fontStyle">font style to render text in pole figure</param>
        /// <param name="fontWeight">font weight to render text in pole figure</param>
        /// <param name="fontStretch">font stretch to render text in pole figure</param>
        /// <param name="fontSize">font size to render text in pole figure</param>
        private void DrawContourScale(DrawingContext drawingContext, Size renderSize, double xOffset,
                        Color labelColor, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight,
                        FontStretch fontStretch, double fontSize)
        {
            // Leaves a 2-pixel gap between the last figure and the scale.
            xOffset += 2;

            var formattedText = PoleFigureVisualHelper.GetFormattedText("MUD", false, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            if (null != formattedText)
            {
                drawingContext.DrawText(formattedText, new Point(xOffset, 0));
            }
            // formattedText is dereferenced here even though it is checked for null above.
            double yMaximum = formattedText.Height + 5;

            formattedText = PoleFigureVisualHelper.GetFormattedText(poleFigureSet.MaximumMUD.ToString("f2", System.Globalization.CultureInfo.CurrentCulture), false, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            if (null != formattedText)
            {
                drawingContext.DrawText(formattedText, new Point(xOffset, yMaximum));
            }
            yMaximum += formattedText.Height + 5;

            // The scale fits the square part of a slot, e.g. a 500 x 400 slot gives 400.
            double availableHeight = Math.Min(poleFigureVisualHelpers[0].AvailableSize.Width, poleFigureVisualHelpers[0].AvailableSize.Height);

            // The bands are drawn from the same HSLBands key used for contour cell colours, so the
            // scale matches the figures.
            int numberOfColorBands = 40;
            Color[] colorKey = new Color[numberOfColorBands];
            NORVOLOR.Mustang.EBSD.DataAnalysis.Base.ColorCoding.GetColorKey(colorKey, NORVOLOR.Mustang.EBSD.Common.DisplayColorScaleType.HSLBands, true);

            // The bands fill what remains between the maximum label at the top and the minimum
            // label at the bottom, less a 5-pixel gap. formattedText here still holds the maximum
            // label, whose height stands in for the minimum label's.
            double bandHeight = availableHeight - formattedText.Height - 5 - yMaximum;
            // If 10 pixels or less remain, the bands are skipped but both labels are still drawn.
            if (bandHeight > 10)
            {
                double height = bandHeight / numberOfColorBands;
                double yOffset = yMaximum;
                for (int i = 0; i < numberOfColorBands; i++)
                {
                    Brush fillBrush = new SolidColorBrush(colorKey[i]);
                    fillBrush.Freeze();
                    Pen colorPen = new Pen(fillBrush, 1);
                    colorPen.Freeze();
                    
                    // Each band stretches to the right edge of the render area, less a 2-pixel
                    // margin.
                    Rect rectangle = new Rect(xOffset, yOffset, renderSize.Width - xOffset - 2, height);
                    drawingContext.DrawRectangle(fillBrush, colorPen, rectangle);
                    
                    yOffset += height;
                }
            }

            formattedText = PoleFigureVisualHelper.GetFormattedText(poleFigureSet.MinimumMUD.ToString("f2", System.Globalization.CultureInfo.CurrentCulture), false, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            if (null != formattedText)
            {
                // The minimum label sits at the bottom of the square area, below the last band.
                drawingContext.DrawText(formattedText, new Point(xOffset, availableHeight - formattedText.Height));
            }
        }
        #endregion
    }
}
