using NORVOLOR.Mustang.Maths;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;
using NORVOLOR.Mustang.EBSD.DataAnalysis.Base;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using NORVOLOR.Mustang.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Visual helper class catering to the needs of PoleFigureDrawingVisual.
    /// Handles drawing that emanates from IPoleFigureBase.
    /// </summary>
    internal class PoleFigureVisualHelper
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Constants
        /// <summary>
        /// Clipping region is offset by 10 pixels from the top left of the pole figure being drawn
        /// (editable for debugging purposes).
        /// </summary>
        private const double ClippingRegionOffset = 10;
        /// <summary>
        /// Size in pixels of the ellipse used to mark each feature in the Highlighted set.
        /// </summary>
        private const int HighlightedEllipseSize = 3;
        /// <summary>
        /// Relative change of scale applied by a single zoom in or zoom out step.
        /// </summary>
        private const double ZoomingFactorDiff = 0.1;
        #endregion


        public int Index { get; internal set; }

        #region Private data members
        private IPoleFigureBase poleFigure;
        private Matrix transformationMatrix;
        /// <summary>
        /// @return true if zooming is needed to update the matrix
        /// </summary>
        private bool needToUpdateMatrixDueToZoom;
        /// <summary>
        /// @return true if panning is needed to update the matrix
        /// </summary>
        private bool needToUpdateMatrixDueToPan;
        #endregion


        #region Constructor
        /// <summary>
        /// Constructs an instance of PoleFigureVisualHelper
        /// </summary>
        /// <param name="poleFigure">Any one of IPoleFigure, IInversePoleFigure, IContouredPoleFigureData, IScatteredPoleFigureData</param>
        /// <param name="availableSize">Available region to draw pole figure</param>
        public PoleFigureVisualHelper(IPoleFigureBase poleFigure, Size availableSize)
        {
            Initialize(poleFigure, availableSize);
        }

        #endregion

        #region Public properties
        public Point MousePos { get; internal set; }
        public Size AvailableSize { get; internal set; }
        public double InitialScaleFactor { get; internal set; }
        #endregion


        #region Initialize/Resize

        /// <summary>
        /// Initializes resources used for drawing pole figures
        /// as well as pan/zoom operation
        /// </summary>
        /// <param name="poleFigure">Any one of IPoleFigure, IInversePoleFigure, IContouredPoleFigureData, IScatteredPoleFigureData</param>
        /// <param name="availableSize">Available region to draw pole figure</param>
        public void Initialize(IPoleFigureBase poleFigure, Size availableSize)
        {
            this.poleFigure = poleFigure;
            AvailableSize = availableSize;

            #region Initial Scaling Factor
            // The figure is scaled by the smaller of the two ratios so it keeps its aspect ratio.
            // For example, a 500 x 400 slot holding a 2000 x 2000 figure gives min(0.25, 0.2) =
            // 0.2.
            var newWidthScaleFactor = AvailableSize.Width / poleFigure.Size.Width;
            var newHeightScaleFactor = AvailableSize.Height / poleFigure.Size.Height;

            //Adjust minimum scaling factor to uniformly scale height and width
            InitialScaleFactor = Math.Min(newWidthScaleFactor, newHeightScaleFactor);
            #endregion

            //To see what these two functions do, check properties ZoomingFactor, HasScalingTransformation, HasTranslationTransformation
            ZoomingFactor = 1; //ResetZooming
            // A fresh start has no pan or zoom. transformationMatrix keeps its default identity
            // value here.
            ResetPanning();
        }

        /// <summary>
        /// Recalculate dependencies such as clipping region, AvailableSize (which is in screen co-ordinates)
        /// </summary>
        /// <param name="poleFigure">Pole Figure associated with this visual helper</param>
        /// <param name="availableSize">Available region to draw pole figure, which is in screen co-ordinates</param>
        public void Resize(IPoleFigureBase poleFigure, Size availableSize)
        {
            // The poleFigure argument only supplies the size for the scale. The helper goes on
            // drawing the figure it was initialised with.
            AvailableSize = availableSize;

            #region Resize Initial Scaling Factor
            var newWidthScaleFactor = AvailableSize.Width / poleFigure.Size.Width;
            var newHeightScaleFactor = AvailableSize.Height / poleFigure.Size.Height;

            //Adjust minimum scaling factor to uniformly scale height and width
            InitialScaleFactor = Math.Min(newWidthScaleFactor, newHeightScaleFactor);
            #endregion
        }

        #endregion

        #region Matrix Transforms
        /// <summary>
        /// @return Transformation matrix corresponding to ZoomingFactor and Panning offsets
        /// </summary>
        [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2100:AvoidSetterAccessModifier", Justification = "Reviewed. Suppression is OK here.")]
        public MatrixTransform GetMatrixTransform()
        {
            // Zoom and pan are applied to transformationMatrix step by step, once per request. If
            // both are pending, the zoom is applied and the pan waits for the next call.
            if (needToUpdateMatrixDueToZoom)
            {
                // The mouse position is in screen units, so it is brought back into unscaled
                // figure units and its slot offset is removed before it becomes the zoom centre.
                var mousePosUnscaled = ReverseInitialScalingTransformation(MousePos, true);
                // ZoomingFactor holds the step for this single request (1.1 or 0.9), not the total
                // zoom, which builds up in the matrix.
                transformationMatrix.ScaleAt(ZoomingFactor, ZoomingFactor, mousePosUnscaled.X, mousePosUnscaled.Y);
                needToUpdateMatrixDueToZoom = false;
            }
            else if (needToUpdateMatrixDueToPan) 
            {
                // The pan offset is a screen distance, so it is divided by the initial scale with
                // no slot offset before it is applied.
                var panOffsetUnscaled = ReverseInitialScalingTransformation(panOffset, false);
                transformationMatrix.Translate(panOffsetUnscaled.X, panOffsetUnscaled.Y);
                needToUpdateMatrixDueToPan = false;
            }

            return new MatrixTransform(transformationMatrix);
        }

        /// <summary>
        /// @return Inverse transform matrix which maps a scaled point back to unscaled point
        /// </summary>
        private Matrix GetInvertedTransformationMatrix()
        {
            // This copies the matrix so that inverting it leaves the current transform untouched.
            // Invert throws if the matrix cannot be inverted.
            Matrix invertBase = new Matrix(transformationMatrix.M11,
                                            transformationMatrix.M12,
                                            transformationMatrix.M21,
                                            transformationMatrix.M22,
                                            transformationMatrix.OffsetX,
                                            transformationMatrix.OffsetY);
            invertBase.Invert();
            return invertBase;
        }

        /// <summary>
        /// @return true if ZoomingFactor is enabled
        /// </summary>
        public bool HasScalingTransformation
        {
            // After any zoom step ZoomingFactor stays at 1.1 or 0.9 until a reset, so this stays
            // true even after zooming back out.
            get { return !NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(ZoomingFactor, 1); }
        }

        /// <summary>
        /// @return true if any Panning offsets are enabled
        /// </summary>
        public bool HasTranslationTransformation
        {
            // panOffset keeps the last pan delta until a reset, so this stays true after any pan
            // that was not zero.
            get { return (!NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(panOffset.X, 0)) || (!NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(panOffset.Y, 0)); }
        }

        /// <summary>
        /// @return true if any Zooming OR Panning transformation is enabled. 
        /// </summary>
        public bool IsInPanZoomMode
        {
            get { return (HasScalingTransformation || HasTranslationTransformation); }
        }

        public Point ReverseTransform(Point pointScaled)
        {
            // First the initial scale and slot offset are removed, then the accumulated pan and
            // zoom, giving a point in the figure's own drawing units.
            return Point.Multiply(ReverseInitialScalingTransformation(pointScaled, true), GetInvertedTransformationMatrix());
        }

        /// <summary>
        /// Reset the pole figure to the original location without zooming
        /// </summary>
        public void ResetPanZoom()
        {
            // The accumulated matrix is thrown away so the figure goes back to identity. The
            // pending flags are cleared by the two calls below.
            transformationMatrix = new Matrix();
            ResetPanning();
            ResetZooming();
        }

        /// <summary>
        /// Check if the pole figure could be reset to the original location without zooming
        /// </summary>
        public bool CanResetPanZoom()
        {
            return (!NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(panOffset.X, 0) || 
                    !NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(panOffset.Y, 0) || 
                    !NORVOLOR.Mustang.Maths.CommonMaths.IsEqual(ZoomingFactor, 1));
        }

        /// <summary>
        /// Remove scaling to absolute image co-ordinates from point
        /// @param pointScaled Point in scaled pole figure
        /// @param adjustPoleFigureOffset indicates if conversion should consider offset based on poleFigureIndex (Def: false)
        /// @return Point in pole figure before scaling
        /// </summary>
        private Point ReverseInitialScalingTransformation(Point pointScaled, bool adjustPoleFigureOffset = false)
        {
            // poleFigureOffset is introduced to map offset from AvailableSize to DrawingSize.
            // For Single pole figure or subsequent pole figure, drawings are relative to 0, thus poleFigureOffset is needed to make adjustments
            // For initial pole figure, drawings are relative to the actual offset, thus poleFigureOffset is not needed (0 by default)
            double poleFigureOffset = 0;
            if (adjustPoleFigureOffset)
            {
                // Slot width times Index gives the left edge of this figure on screen, e.g. Index
                // 2 with 500-wide slots gives 1000.
                poleFigureOffset = AvailableSize.Width * Index;
            }
            
            // The offset is subtracted only when the point is at or right of this slot's left
            // edge. A point further left is just divided by the scale.
            if ((poleFigureOffset > 0) && (pointScaled.X >= poleFigureOffset))
            {
                // For example, with offset 1000 and scale 0.2, the point (1100, 50) maps to (500,
                // 250).
                return new Point((pointScaled.X - poleFigureOffset) / InitialScaleFactor, pointScaled.Y / InitialScaleFactor);
            }
            return new Point(pointScaled.X / InitialScaleFactor, pointScaled.Y / InitialScaleFactor);
        }

        /// <summary>
        /// Removes initial scaling transformations from value
        /// @param value Coordinate in scaled pole figure
        /// @return Coordinate in pole figure before scaling according to polefigure
        /// </summary>
        private double ReverseInitialScalingTransformation(double value)
        {
            // This converts a screen length, such as a radius or font size, to drawing units. For
            // example, 3 pixels at scale 0.2 gives 15.
            return ReverseInitialScalingTransformation(new Point(value, 0)).X;
        }
        #endregion

        #region Zooming
        /// <summary>
        /// Current zooming factor used with scaling matrix 
        /// to center zoom in/zoom out at the current position of the mouse.
        /// </summary>
        public double ZoomingFactor { get; internal set; }

        /// <summary>
        /// Zooms in by constant factor, centred at the mouse position;
        /// every zoom in call zooms approximately 10%.
        /// </summary>
        /// <param name="mousePosition">Mouse position which is the mouse driven center around which zooming takes place</param>
        public void ZoomIn(Point mousePosition)
        {
            MousePos = mousePosition;
            // The factor is one step relative to the current matrix, not an absolute zoom level.
            // Repeated calls compound, e.g. two zoom-ins give 1.21.
            ZoomingFactor = 1 + ZoomingFactorDiff;
            needToUpdateMatrixDueToZoom = true;
        }

        /// <summary>
        /// Zooms out by constant factor, centred at the mouse position;
        /// every zoom out call zooms approximately 10%.
        /// </summary>
        /// <param name="mousePosition">Mouse position which is the mouse driven center around which zooming takes place</param>
        public void ZoomOut(Point mousePosition)
        {
            MousePos = mousePosition;
            ZoomingFactor = 1 - ZoomingFactorDiff;
            needToUpdateMatrixDueToZoom = true;
        }

        /// <summary>
        /// Reset ZoomFactor to 1, which removes the effects of zooming.
        /// </summary>
        void ResetZooming()
        {
            ZoomingFactor = 1;
            needToUpdateMatrixDueToZoom = false;
        }
        #endregion

        #region Panning
        /// <summary>
        /// Sets Panning Ratio to default values
        /// </summary>
        void ResetPanning()
        {
            // Only the offset and the pending flag are cleared. ResetPanZoom clears the matrix
            // itself.
            panOffset.X = panOffset.Y = 0;
            needToUpdateMatrixDueToPan = false;
        }

        private Point panOffset;

        /// <summary>
        /// Moves to a different x and y location within the window using the Matrix transform
        /// </summary>
        /// <param name="x">specifies the x cordinate</param>
        /// <param name="y"> specifies the y coordinate</param>
        public void SetPanningOffsets(double x, double y)
        {
            // These are absolute values for one step. Each pending pan is added to the matrix
            // once, so callers pass the change since the last drawing.
            panOffset.X = x;
            panOffset.Y = y;

            needToUpdateMatrixDueToPan = true;
        }
        #endregion

        private RectangleGeometry GetPoleFigureClippingRegion(Size availableSize)
        {
            var inversePoleFigureSettings = poleFigure.Settings as InversePoleFigureSettings;
            bool isDrawingInversePoleFigure = inversePoleFigureSettings != null;

            double availableWidth = availableSize.Width;
            double availableHeight = availableSize.Height;

            if (!isDrawingInversePoleFigure)
            {
                // Ordinary pole figures are clipped to a square that fits the slot. Inverse pole
                // figures use the full slot rectangle.
                availableWidth = Math.Min(availableSize.Width, availableSize.Height);
                availableHeight = availableWidth;
            }

            var topLeft = new Point(ClippingRegionOffset, ClippingRegionOffset);
            // The 10-pixel offset moves the rectangle rather than shrinking it. The far corner is
            // inset by 10 from slot size plus 10, so width and height stay equal to the available
            // size.
            var bottomRight = new Point(topLeft.X + availableWidth - ClippingRegionOffset, topLeft.Y + availableHeight - ClippingRegionOffset);

            var clippingRectangle = new RectangleGeometry();

            // Point transformations needed because clippingRegion is relative to drawing size
            var topLeftUnscaled = ReverseInitialScalingTransformation(topLeft);
            var bottomRightUnscaled = ReverseInitialScalingTransformation(bottomRight);
            clippingRectangle.Rect = new Rect(topLeftUnscaled, bottomRightUnscaled);

            return clippingRectangle;
        }

        public void Draw(DrawingContext drawingContext, IPoleFigureDisplaySettings poleFigureDisplaySettings, Size availableSize, PoleFigureDataDisplayMode mode, NORVOLOR.Mustang.Data.Ebsd.Euler highlightedOrientation, Color highlightedColor, Color labelColor, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            // An empty or collapsed slot draws nothing and pushes nothing, which keeps the
            // caller's own pushes and pops balanced.
            if (availableSize.Width <= 0 || availableSize.Height <= 0) return;

            Log.DebugFormat("DrawNewPoleFigure {0}", poleFigure.Label);

            // The clip is made from the helper's stored AvailableSize, not from the argument. Both
            // come from the same value in the set helper.
            RectangleGeometry pfRegionClippingGeometry = GetPoleFigureClippingRegion(AvailableSize);
            // The outer clip, given in drawing units, keeps a zoomed or panned figure inside its
            // own slot. It is pushed before the pan/zoom transform so it does not move with it.
            drawingContext.PushClip(pfRegionClippingGeometry);

            // Calling this also applies any pending zoom or pan to the stored matrix.
            var matrixTransformed = GetMatrixTransform();
            if (matrixTransformed != null)
            {
                drawingContext.PushTransform(matrixTransformed);
            }

            var pathGeometry = PoleFigureHelperLegacy.GeneratePolylinePath(poleFigure.Outline2D.ToArray(), true, true);

            if (mode == PoleFigureDataDisplayMode.ContouredData)
            {
                #region WPF Specific : NORVOLORNet
                drawingContext.DrawGeometry(Brushes.Blue, null, pathGeometry);
                #endregion
            }
            else
            {
                #region WPF Specific : NORVOLORNet
                drawingContext.DrawGeometry(Brushes.White, null, pathGeometry);
                #endregion
            }
            // The data, grids and highlights are clipped to the figure outline. The outline pen is
            // drawn after this clip is popped, so the border stroke is not cut in half.
            drawingContext.PushClip(pathGeometry);

            #region Draw Contour Data
            if (mode == PoleFigureDataDisplayMode.ContouredData)
            {
                DrawContouredPoleFigure(drawingContext, poleFigure);
            }
            else
            {
                DrawScatteredPoleFigure(drawingContext, poleFigure);
            }
            #endregion

            #region Draw Parallels and MeridianLines
            DrawGrids(drawingContext, poleFigureDisplaySettings);
            #endregion

            #region Draw Highlights
            DrawHighlights(drawingContext, highlightedOrientation, highlightedColor);
            #endregion

            drawingContext.Pop(); //Clipping Region

            #region WPF Specific : NORVOLORNet
            Pen polyLinePen = new Pen(Brushes.Black, 1);
            polyLinePen.Freeze();
            drawingContext.DrawGeometry(null, polyLinePen, pathGeometry);
            #endregion

            if (null != matrixTransformed)
            {
                drawingContext.Pop();
            }

            // This pops the slot clip pushed first. Labels are drawn after it, outside the
            // pan/zoom transform, so they stay fixed while the figure moves.
            drawingContext.Pop(); //Clipping Region

            #region Labels
            DrawLabels(drawingContext, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
            #endregion
        }

        /// <summary>
        /// Draws the highlight points corresponding to the highlightOrientation at the highlightedColor.
        /// </summary>
        /// <param name="drawingContext">Visual used for drawing</param>
        /// <param name="highlightedOrientation">Highlight orientation in euler radians</param>
        /// <param name="highlightedColor">Highlight orientation in Color</param>
        private void DrawHighlights(DrawingContext drawingContext, Euler highlightedOrientation, Color highlightedColor)
        {
            if (highlightedColor != Colors.Transparent)
            {
                // The figure receives a copy of the orientation, so it works with its own instance
                // and not the caller's.
                var orientationCopy = new Euler(highlightedOrientation.Euler1Rad, highlightedOrientation.Euler2Rad, highlightedOrientation.Euler3Rad);
                var ptHighlights = poleFigure.GetHighlighted(orientationCopy);

                // The radius is given in screen pixels and converted so the dots keep the same
                // on-screen size whatever the figure's scale.
                var ellipseRadius = ReverseInitialScalingTransformation(HighlightedEllipseSize);
                Brush fillBrush = new SolidColorBrush(highlightedColor);
                Pen ellipsePen = new Pen(fillBrush, 1);

                ColorAnimation fillHighlight = null;
                // The colour animation runs only while the figure is neither panned nor zoomed.
                if (!IsInPanZoomMode)
                {
                    //Animate Color of the Point to PointHightlight
                    fillHighlight = new ColorAnimation();
                    fillHighlight.From = highlightedColor;
                    fillHighlight.To = Colors.White;
                    fillHighlight.Duration = new Duration(TimeSpan.FromSeconds(2));
                    fillHighlight.RepeatBehavior = RepeatBehavior.Forever;
                    fillHighlight.Freeze();
                }

                foreach (var point in ptHighlights)
                {
                    drawingContext.DrawEllipse(fillBrush, ellipsePen, point, ellipseRadius, ellipseRadius);
                    if (null != fillHighlight)
                    {
                        // All dots share one brush, so a single animated brush makes them all
                        // pulse together.
                        fillBrush.BeginAnimation(SolidColorBrush.ColorProperty, fillHighlight);
                    }
                }
            }
        }

        /// <summary>
        /// Draws grids in current pole figure visual
        /// </summary>
        /// <param name="drawingContext">visual for drawing</param>
        private void DrawGrids(DrawingContext drawingContext, IPoleFigureDisplaySettings poleFigureDisplaySettings)
        {
            var inversePoleFigureSettings = poleFigure.Settings as InversePoleFigureSettings;
            if (null != inversePoleFigureSettings)
            {
                return;
            }

            if (!poleFigureDisplaySettings.ShowGreatCircles)
            {
                return;
            }

            var spherer = poleFigure.SphereCircles2D;
            var pen = new Pen(Brushes.LightGray, 1);
            pen.Freeze();

            foreach (var longitude in spherer.Longitudes)
            {
                var pathGeometry = GetFrozenPathGeometry(0, longitude.Points);
                drawingContext.DrawGeometry(null, pen, pathGeometry);
            }

            foreach (var latitude in spherer.Latitudes)
            {
                var pathGeometry = GetFrozenPathGeometry(0, latitude.Points);
                drawingContext.DrawGeometry(null, pen, pathGeometry);
            }
        }

        /// <summary>
        /// Draws annotations (with arrows) and the pole labels for IPoleFigureBase
        /// </summary>
        /// <param name="drawingContext">used for drawing</param>
        /// <param name="labelColor">Color of labels for a pole figure</param>
        /// <param name="fontFamily">Font family for labels</param>
        /// <param name="fontStyle">Font style for labels</param>
        /// <param name="fontWeight">Font weight for labels</param>
        /// <param name="fontStretch">Font stretch for labels</param>
        /// <param name="fontSize">Font size for labels</param>
        internal void DrawLabels(DrawingContext drawingContext, Color labelColor, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            bool isInversePoleFigure = (poleFigure is IInversePoleFigure);
            // Label text is drawn inside the initial scale transform, so the font size is divided
            // by it to keep text at the requested screen size.
            double fontSizeUnscaled = ReverseInitialScalingTransformation(fontSize);

            // Annotations are hidden while the figure is panned or zoomed, because they sit at
            // fixed drawing positions.
            if (!IsInPanZoomMode)
            {
                foreach (Annotation2D annotation in poleFigure.Annotations2D)
                {
                    if (annotation.Offset != Neighborhood.None)
                    {
                        var formattedText = GetFormattedText(annotation.Text, isInversePoleFigure, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSizeUnscaled);

                        double xOffsetAdjust = 0;
                        double yOffsetAdjust = 0;
                        double arrowLength = 5;

                        bool alignCenter = false;
                        switch (annotation.Offset)
                        {
                            case Neighborhood.Left:
                                // Left-placed text ends an arrow length before the anchor point.
                                xOffsetAdjust = -formattedText.Width - arrowLength;
                                break;
                            case Neighborhood.Right:
                                xOffsetAdjust = arrowLength;
                                break;
                            case Neighborhood.Top:
                                yOffsetAdjust = -formattedText.Height - arrowLength;
                                alignCenter = true;
                                break;
                            case Neighborhood.Down:
                                yOffsetAdjust = arrowLength;
                                alignCenter = true;
                                break;
                        }

                        if (alignCenter)
                        {
                            xOffsetAdjust -= formattedText.Width / 2;
                        }

                        drawingContext.DrawText(formattedText, new Point(annotation.Position2D.X + xOffsetAdjust, annotation.Position2D.Y + yOffsetAdjust));
                    }
                }
            }

            var label = poleFigure.Label;
            if (!string.IsNullOrWhiteSpace(label))
            {
                // The bar flag is the reverse of the one used for annotations. Overbars apply to
                // labels of ordinary pole figures and to annotations of inverse pole figures.
                var formattedText = GetFormattedText(label, !isInversePoleFigure, labelColor, fontFamily, fontStyle, fontWeight, fontStretch, fontSizeUnscaled);
                #region WPF specific code
                double xOffset = (poleFigure.Size.Width - formattedText.Width) / 2;
                if (xOffset < 0)
                {
                    xOffset = 0;
                }
                double yOffset = poleFigure.Size.Height;
                Point location = new Point(xOffset, yOffset);

                // If the label would fall below the slot, it is raised above the figure's bottom
                // edge by its own height plus 2.
                if ((location.Y + formattedText.Height) > AvailableSize.Height)
                {
                    location = new Point(location.X, location.Y-formattedText.Height - 2);
                }

                drawingContext.DrawText(formattedText, location);
                #endregion
            }
        }

        #region Draw Methods
        private static bool DrawContouredPoleFigure(DrawingContext drawingContext, IPoleFigureBase poleFigureBase)
        {
            double maximumMUD = poleFigureBase.GlobalMaximumMUD;
            double minimumMUD = poleFigureBase.GlobalMinimumMUD;

            foreach (var cellInfo in poleFigureBase.ContouredData)
            {
                // Cells with zero weight are not drawn, so the outline background shows through.
                if (cellInfo.Weight != 0)
                {
                    var color = ColorCoding.GetColorFromScale(cellInfo.Weight, minimumMUD, maximumMUD,
                        NORVOLOR.Mustang.EBSD.Common.DisplayColorScaleType.HSLBands, false);

                    var pathGeometry = PoleFigureHelperLegacy.GeneratePolylinePath(cellInfo.CellPoints.ToArray(), true, true);

                    #region WPF Specific : NORVOLORNet
                    Brush fillBrush = new SolidColorBrush(color); //Could cache this inside of a different PoleFigureDoubleArray
                    fillBrush.Freeze();
                    Pen polyLinePen = new Pen(fillBrush, 1);
                    polyLinePen.Freeze();
                    drawingContext.DrawGeometry(fillBrush, polyLinePen, pathGeometry);
                    #endregion
                }
            }

            return (true);
        }

        private static bool DrawScatteredPoleFigure(DrawingContext drawingContext, IPoleFigureBase poleFigureBase)
        {
            // With no scattered data no image is built and only the white background shows.
            int maxSize = poleFigureBase.ScatteredDataArraySize();

            if (maxSize == 0)
            {
                return false;
            }

            int[] colorCoding = new int[maxSize];
            poleFigureBase.GetScatteredData(colorCoding);

            // The bitmap matches the figure size one pixel per unit. colorCoding must hold at
            // least width times height Bgr32 values, and the stride is width times 4 bytes.
            var image = new WriteableBitmap((int)poleFigureBase.Size.Width, (int)poleFigureBase.Size.Height, 96, 96, PixelFormats.Bgr32, null);
            image.WritePixels(new Int32Rect(0, 0, (int)image.Width, (int)image.Height), colorCoding, (int)image.Width * 4, 0);
            image.Freeze();
            drawingContext.DrawImage(image, new Rect(0, 0, poleFigureBase.Size.Width, poleFigureBase.Size.Height));

            return (true);
        }
        #endregion

        #region Utility Functions
        /// <summary>
        /// @return PathGeometry frozen with points offset by xOffsets
        /// </summary>
        /// <param name="xOffset">offset to use in x direction to translate points</param>
        /// <param name="points">Xpoints the object holding XPoints</param>
        private static PathGeometry GetFrozenPathGeometry(double xOffset, IEnumerable<Point> points)
        {
            PathGeometry pathGeometry;

            // Points are copied and shifted only for a positive offset. Zero or negative offsets
            // use the points as given.
            if (xOffset > 0)
            {
                pathGeometry = PoleFigureHelperLegacy.GeneratePolylinePath(points.AsParallel(ParallelSettings.CreateParallelLinqOptions()).Select(pt => new Point(pt.X + xOffset, pt.Y)).ToArray(), true, true);
            }
            else
            {
                pathGeometry = PoleFigureHelperLegacy.GeneratePolylinePath(points.ToArray(), true, true);
            }
            pathGeometry.Freeze();

            return pathGeometry;
        }

        /// <summary>
        /// @return string in bitmap (underline text based on flag)
        /// </summary>
        /// <param name="label">Label for formatting and then rendering</param>
        /// <param name="annotateWithBars">true if the text will be rendered with bar/underline</param>
        /// <param name="labelColor">Color of labels for a pole figure</param>
        /// <param name="fontFamily">Font family for labels</param>
        /// <param name="fontStyle">Font style for labels</param>
        /// <param name="fontWeight">Font weight for labels</param>
        /// <param name="fontStretch">Font stretch for labels</param>
        /// <param name="fontSize">Font size for labels</param>
        internal static FormattedText GetFormattedText(string label, bool annotateWithBars,
                        Color labelColor, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight,
                        FontStretch fontStretch, double fontSize)
        {
            string text;

            if (annotateWithBars)
            {
                // Minus signs mark overbars. Each is dropped from the text, and the character
                // after it gets an overline instead.
                text = label.Replace("-", string.Empty);
            }
            else
            {
                text = label;
            }

            var formattedText = new FormattedText(
                                text,
                                System.Globalization.CultureInfo.InvariantCulture,
                                FlowDirection.LeftToRight,
                                new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                                fontSize,
                                new SolidColorBrush(labelColor),
                                1.0);

            if (annotateWithBars)
            {
                int decoratedIndex = 0;
                for (int i = 0; i < label.Length; i++)
                {
                    if (label[i] == '-')
                    {
                        // i - decoratedIndex is the index in the shortened text. For example, in
                        // "1-10" the dash at 1 puts the bar on index 1 of "110", the first 1 after
                        // it. A trailing minus would point past the end of the text.
                        formattedText.SetTextDecorations(TextDecorations.OverLine, i - decoratedIndex, 1);
                        decoratedIndex++;
                    }
                }
            }

            return formattedText;
        }
        #endregion
    }
}
