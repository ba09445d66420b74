/*
 * Draws the grid lines of a ternary plot as one Path on a transparent canvas that ignores hit
 * testing and sits behind the plotter's other content. A caller assigns three lists of tick screen
 * positions and then calls EndTicksUpdate. Each setter that changes a visible option also rebuilds
 * the lines. A rebuild returns the previous LineGeometry objects to a pool and builds a new
 * GeometryGroup with one line per tick on each enabled side. Attaching needs a TernaryPlotter, and
 * detaching removes the canvas and empties the pool.
 */
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Common;
using Microsoft.Research.DynamicDataDisplay.Common.Auxiliary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NORVOLOR.Mustang.Controls {
    internal class TernaryAxisGrid : IPlotterElement {
        public TernaryAxisGrid() {
            lineGeometryPool = new ResourcePool<LineGeometry>();

            canvas = new Canvas {
                ClipToBounds = true,
                IsHitTestVisible = false
            };
            // Field initializers have already run, so the path starts with the Gray brush and a
            // thickness of 1.
            gridLinesPath = new Path {
                Stroke = stroke,
                StrokeThickness = strokeThickness,
                Opacity = 0.5
            };

            canvas.Background = System.Windows.Media.Brushes.Transparent;
            // A Z index of -1 keeps the grid under sibling elements in the same panel.
            Panel.SetZIndex(canvas, -1);
        }

        public bool ShowLeftTicks {
            get { return drawLeftTicks; }
            set {
                // The grid is rebuilt only when the value actually changes.
                if (value != drawLeftTicks) {
                    drawLeftTicks = value;
                    UpdateUIRepresentation();
                }
            }
        }
        public bool ShowRightTicks {
            get { return drawRightTicks; }
            set {
                if (value != drawRightTicks) {
                    drawRightTicks = value;
                    UpdateUIRepresentation();
                }
            }
        }
        public bool ShowBottomTicks {
            get { return drawBottomTicks; }
            set {
                if (value != drawBottomTicks) {
                    drawBottomTicks = value;
                    UpdateUIRepresentation();
                }
            }
        }
        public SolidColorBrush LineStroke {
            get => stroke;
            set {
                // Brushes are compared by reference, so a new brush of the same colour still
                // causes a rebuild.
                if (value != stroke) {
                    stroke = value;
                    gridLinesPath.Stroke = stroke;
                    UpdateUIRepresentation();
                }
            }
        }
        public int StrokeThickness {
            get => strokeThickness;
            set {
                if (value != strokeThickness) {
                    strokeThickness = value;
                    gridLinesPath.StrokeThickness = strokeThickness;
                    UpdateUIRepresentation();
                }
            }
        }

        /// <summary>
        /// Assigning these lists does not redraw anything. They are read only during a rebuild, so
        /// callers follow assignment with EndTicksUpdate.
        /// </summary>
        internal IList<TernaryTickInfo> LeftTicks { get; set; }
        internal IList<TernaryTickInfo> RightTicks { get; set; }
        internal IList<TernaryTickInfo> BottomTicks { get; set; }

        internal void EndTicksUpdate() {
            UpdateUIRepresentation();
        }

        #region IPlotterElement members

        public void OnPlotterAttached(Plotter plotter) {
            // Attaching to any plotter that is not a TernaryPlotter throws InvalidCastException
            // here.
            TernaryPlotter p = (TernaryPlotter)plotter;
            Plotter = p;

            p.CentralGrid.Children.Add(canvas);
            Grid.SetRow(canvas, 1);
            Grid.SetColumn(canvas, 1);
            UpdateUIRepresentation();
        }

        public void OnPlotterDetaching(Plotter plotter) {
            TernaryPlotter p = (TernaryPlotter)plotter;

            p.CentralGrid.Children.Remove(canvas);
            // Geometries still held by the path are not in the pool at this point, so only the
            // spare ones are dropped.
            lineGeometryPool.Clear();
            Plotter = null;
        }

        public Plotter Plotter { get; private set; }

        #endregion

        private void UpdateUIRepresentation() {
            // Clearing the canvas first means nothing is shown while no plotter is attached.
            canvas.Children.Clear();

            var plotter = Plotter;
            if (plotter != null) {
                Size renderSize = plotter.RenderSize;

                // The previous lines go back to the pool so that GetOrCreate in the draw methods
                // can hand them out again instead of allocating new ones.
                if (gridLinesPath.Data is GeometryGroup oldGeometry)
                    foreach (LineGeometry child in oldGeometry.Children)
                        lineGeometryPool.Put(child);

                GeometryGroup group = new GeometryGroup();
                // A side is drawn only if its list is set and its Show flag is on.
                if (LeftTicks != null && ShowLeftTicks)
                    DrawLeftTicks(renderSize, group);
                if (RightTicks != null && ShowRightTicks)
                    DrawRightTicks(renderSize, group);
                if (BottomTicks != null && ShowBottomTicks)
                    DrawBottomTicks(renderSize, group);

                // The path is added back because the canvas was cleared at the start of the
                // rebuild.
                canvas.Children.Add(gridLinesPath);
                gridLinesPath.Data = group;
            }
        }

        /// <summary>
        /// Each left tick becomes a horizontal line to the point mirrored across the vertical
        /// centre line. With a width of 400, a tick at (100, 150) gives a line to (300, 150).
        /// </summary>
        private void DrawLeftTicks(Size renderSize, GeometryGroup group) {
            if (LeftTicks != null) {
                foreach (var tick in LeftTicks) {
                    double screenX = tick.ScreenX;
                    double screenY = tick.ScreenY;

                    Point from = new Point(screenX, screenY);
                    Point to = new Point(renderSize.Width - screenX, screenY);

                    LineGeometry line = lineGeometryPool.GetOrCreate();
                    line.StartPoint = from;
                    line.EndPoint = to;
                    group.Children.Add(line);
                }
            }
        }

        /// <summary>
        /// Each right tick becomes a line running down to the bottom edge, moving left by the
        /// vertical drop divided by twice AspectRatio. With a height of 300, a tick at (250, 100)
        /// drops 200 and ends at (250 - 100 / AspectRatio, 300).
        /// </summary>
        private void DrawRightTicks(Size renderSize, GeometryGroup group) {
            if (RightTicks != null) {
                foreach (var tick in RightTicks) {
                    double screenX = tick.ScreenX;
                    double screenY = tick.ScreenY;

                    Point from = new Point(screenX, screenY);
                    Point to = new Point(
                        screenX - (renderSize.Height - screenY) / (TernaryMaths.AspectRatio * 2),
                        renderSize.Height);

                    LineGeometry line = lineGeometryPool.GetOrCreate();
                    line.StartPoint = from;
                    line.EndPoint = to;
                    group.Children.Add(line);
                }
            }
        }

        /// <summary>
        /// Only ScreenX is used: each line runs from the bottom edge up to half that x, rising
        /// AspectRatio times x. For x = 200 it ends at (100, height - 200 * AspectRatio).
        /// </summary>
        private void DrawBottomTicks(Size renderSize, GeometryGroup group) {
            if (BottomTicks != null) {
                foreach (var tick in BottomTicks) {
                    double screenX = tick.ScreenX;
                    Point from = new Point(screenX, renderSize.Height);
                    Point to = new Point(
                        0.5 * screenX,
                        renderSize.Height - TernaryMaths.AspectRatio * screenX);

                    LineGeometry line = lineGeometryPool.GetOrCreate();
                    line.StartPoint = from;
                    line.EndPoint = to;
                    group.Children.Add(line);
                }
            }
        }

        #region Fields

        /// <summary>
        /// The pool lets rebuilds reuse line objects rather than allocate one per tick each time.
        /// </summary>
        private readonly ResourcePool<LineGeometry> lineGeometryPool;

        private readonly Canvas canvas;
        private readonly Path gridLinesPath;
        private bool drawLeftTicks = true;
        private bool drawBottomTicks = true;
        private bool drawRightTicks = true;
        private SolidColorBrush stroke = System.Windows.Media.Brushes.Gray;
        private int strokeThickness = 1;
        #endregion
    }
}
