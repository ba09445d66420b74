/*
 * Provides an image key for the map reference coordinate system that mirrors its Omega angle into
 * a hover viewer and can open one expanded legend window. The constructor creates the hover viewer
 * with the current Omega. Later changes reach the viewer through both the Omega setter and the
 * dependency property callback; the callback covers bindings that skip the CLR setter.
 * ExpandedLegendWindow tracks the expanded window, is cleared when that window closes, and the
 * window is closed when the key is unloaded.
 */
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.ExportImage;
using NORVOLOR.Mustang.Data.Image.EbsdMap;
using System;
using System.Windows;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls.ImageKey
{
    public partial class MapReferenceCoordinateSystemImageKey : BaseImageKey
    {
        #region Fields

        public static readonly DependencyProperty OmegaProperty =
            DependencyProperty.Register(
                "Omega",
                typeof(MapReferenceCoordinateSystemAngle),
                typeof(MapReferenceCoordinateSystemImageKey),
                new UIPropertyMetadata(new PropertyChangedCallback(OnOmegaChanged)));

        #endregion Fields

        #region Constructor

        public MapReferenceCoordinateSystemImageKey()
        {
            this.InitializeComponent();
            this.Unloaded += new RoutedEventHandler(MapReferenceCoordinateSystemImageKey_Unloaded);

            CreateHoverViewer();

        }

        #endregion Constructor

        #region LifeCycle

        /// <summary>
        /// This setter and OnOmegaChanged both assume HoverViewer still holds the
        /// MapReferenceCoordinateSystemHoverViewer made in CreateHoverViewer, because the as cast
        /// gives null for any other viewer.
        /// </summary>
        public MapReferenceCoordinateSystemAngle Omega
        {
            get { return (MapReferenceCoordinateSystemAngle)GetValue(OmegaProperty); }
            set
            {
                SetValue(OmegaProperty, value);
                (this.HoverViewer as MapReferenceCoordinateSystemHoverViewer).Omega = value;
            }
        }

        #endregion LifeCycle

        #region Property Changed Callback

        private static void OnOmegaChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            MapReferenceCoordinateSystemImageKey ebsdMapReferenceCoordinateSystemImageKey = obj as MapReferenceCoordinateSystemImageKey;
            if (ebsdMapReferenceCoordinateSystemImageKey != null)
            {
                ebsdMapReferenceCoordinateSystemImageKey.OnOmegaChanged();
            }
        }

        private void OnOmegaChanged()
        {
            (this.HoverViewer as MapReferenceCoordinateSystemHoverViewer).Omega = Omega;
        }
        #endregion Property Changed Callback

        #region Event Handlers

        private void MapReferenceCoordinateSystemImageKey_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ExpandedLegendWindow != null)
            {
                // Closing raises Closed, whose handler also clears the field. Setting it to null
                // here stops the next ExpandLegend_Click from reusing a closed window.
                this.ExpandedLegendWindow.Close();
                this.ExpandedLegendWindow = null;
            }
        }

        private void CreateHoverViewer()
        {
            MapReferenceCoordinateSystemHoverViewer hoverViewer = new MapReferenceCoordinateSystemHoverViewer();
            // At construction Omega still holds its dependency property default, so the viewer
            // starts from that value until Omega changes.
            hoverViewer.Omega = this.Omega;
            this.HoverViewer = hoverViewer;
        }

        #endregion Event Handlers

        #region UI Events

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the press as handled stops it from bubbling to parent elements, so only this
            // key reacts to the click.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);

        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Each release toggles the key between fully opaque and 0.7. Any opacity other than
            // exactly 1, such as 0.5 set elsewhere, goes back to 1.
            if (Opacity == 1)
            {
                Opacity = 0.7;
            }
            else
            {
                Opacity = 1;
            }

            e.Handled = true;
            base.OnMouseLeftButtonUp(e);
        }

        #endregion UI Events

        #region Legend Window Management

        private void OnExpandedLegendWindowClosed(object sender, EventArgs e)
        {
            ExpandedLegendWindow = null;
        }

        private void ExpandLegend_Click(object sender, RoutedEventArgs e)
        {
            // A key has at most one expanded window. If none is open, a new one is built for the
            // current Omega; otherwise the existing one is restored if minimized and brought to
            // the front.
            if (this.ExpandedLegendWindow == null)
            {
                this.ExpandedLegendWindow = CreateExpandedLegendMapReferenceCoordinateWindow(this.Omega);

                // The factory may return null, in which case nothing is shown and the next click
                // tries again.
                if (this.ExpandedLegendWindow != null)
                {
                    this.ExpandedLegendWindow.Closed += new EventHandler(OnExpandedLegendWindowClosed);
                    this.ExpandedLegendWindow.Show();
                }
            }
            else
            {
                if (this.ExpandedLegendWindow.WindowState == WindowState.Minimized)
                {
                    this.ExpandedLegendWindow.WindowState = WindowState.Normal;
                }
                this.ExpandedLegendWindow.Activate();
            }
        }


        #endregion Legend Window Management

    }
}
