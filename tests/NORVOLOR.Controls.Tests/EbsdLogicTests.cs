using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.Crystallography;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using NORVOLOR.Mustang.EbsdProcessing.SystemCalibration;
using NORVOLOR.Mustang.Notification.Interfaces;
using NORVOLOR.Mustang.Automation.Montage;
using NORVOLOR.Mustang.Controls.Remote;
using NORVOLOR.Remote.Controls;
using NORVOLOR.Remote.DataStream;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The WCF test runs alone: Mono's WCF threads running beside other tests have crashed the
    /// test host.
    /// </summary>
    [CollectionDefinition(nameof(RemoteStreamTests), DisableParallelization = true)]
    public class RemoteStreamCollection
    {
    }

    /// <summary>
    /// The controls' WCF: a control's bitmap reaches the client of the remote session whole, render
    /// requests are gathered, and a notification with no service to take it is not an error.
    /// </summary>
    [Collection(nameof(RemoteStreamTests))]
    public class RemoteStreamTests
    {
        [Fact]
        public void BitmapWrittenByTheServiceReachesTheClientOfTheSession()
        {
            int port;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var address = new Uri($"net.tcp://localhost:{port}/RemoteWpfControl");
            var host = new ServiceHost(typeof(BitmapStreamService), address);
            host.AddServiceEndpoint(typeof(IRemoteWpfControl), new NetTcpBinding(SecurityMode.None), string.Empty);
            host.Open();
            try
            {
                var client = new Client();
                var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 1 << 20 };
                var factory = new DuplexChannelFactory<IRemoteWpfControl>(new InstanceContext(client), binding, new EndpointAddress(address));
                var channel = factory.CreateChannel();
                var id = Guid.NewGuid();
                channel.SetRenderDetails(id, 3, 2, unchecked((int)0xFF102030));

                Assert.True(client.Blocks.TryTake(out var block, TimeSpan.FromSeconds(20)));
                var reader = new BinaryReader(new MemoryStream(block));
                Assert.Equal(id, new Guid(reader.ReadBytes(16)));
                Assert.Equal(new[] { 3, 2, 12 }, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
                var pixels = reader.ReadBytes(24);
                Assert.Equal(new byte[] { 0x30, 0x20, 0x10, 0xFF }, pixels.Skip(20).ToArray());
                ((IClientChannel)channel).Abort();
                factory.Abort();
            }
            finally
            {
                host.Abort();
            }
        }

        [Fact]
        public void NotificationToAnAbsentServiceIsLoggedNotThrown()
        {
            // The sphere plot warns of low memory this way; nothing listens at the default address here.
            using (var publisher = new NotificationPublisher())
            {
                publisher.SendNotification(new NotificationDataPublished(78, 1, new DisplayString("Not enough memory"),
                    "low memory", DateTime.Now, Severity.Warning));
            }
        }

        private sealed class Client : IRemoteWpfControlCallback
        {
            public BlockingCollection<byte[]> Blocks { get; } = new BlockingCollection<byte[]>();

            public void OnData(byte[] data) => Blocks.Add(data);

            public void OnStreamClosed()
            {
            }
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
        private sealed class BitmapStreamService : DataStreamServiceBase<IRemoteWpfControlCallback>, IRemoteWpfControl
        {
            public void SetRenderDetails(Guid controlId, double width, double height, int background)
            {
                var data = new BitmapData(controlId, (int)width, (int)height, (int)width * 4);
                var pixels = data.GetPixels();
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    pixels[i] = (byte)background;
                    pixels[i + 1] = (byte)(background >> 8);
                    pixels[i + 2] = (byte)(background >> 16);
                    pixels[i + 3] = (byte)(background >> 24);
                }
                WriteData(data.Write);
            }

            public void OnCustomEvent(Guid controlId, string descriptor, byte[] payload) { }
            public void OnMouseCaptured(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseCaptureLost(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseDown(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseEnter(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseLeave(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseLeftButtonDown(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseLeftButtonUp(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseMove(Guid controlId, RemoteMouseEvent mouseEvent) { }
            public void OnMouseUp(Guid controlId, RemoteMouseButtonEvent mouseEvent) { }
            public void OnMouseWheel(Guid controlId, RemoteMouseWheelEvent mouseEvent) { }
        }
    }

    /// <summary>
    /// The phase viewer's reflector count never splits a family of equivalent reflectors.
    /// </summary>
    public class ReflectorCutoffTests
    {
        private static PhaseBase Phase()
        {
            // Families of 3, 4 and 6 reflectors: boundaries at 3, 7 and 13.
            return new PhaseBase("Fe", new[]
            {
                new ReflectorFamily(Enumerable.Range(0, 3).Select(i => new Reflector(1, 1, 0, 100))),
                new ReflectorFamily(Enumerable.Range(0, 4).Select(i => new Reflector(2, 0, 0, 60))),
                new ReflectorFamily(Enumerable.Range(0, 6).Select(i => new Reflector(2, 1, 1, 40)))
            });
        }

        [Fact]
        public void WantedCountIsRoundedUpToTheEndOfItsFamilyAndSnapsToItself()
        {
            var phase = Phase();
            Assert.Equal(7, PhaseBase.GetReflectorCutoffOnFamilyBoundary(4, phase.Reflectors, phase.ReflectorFamilies));
            Assert.Equal(7, PhaseBase.GetReflectorCutoffOnFamilyBoundary(7, phase.Reflectors, phase.ReflectorFamilies));
            Assert.Equal(3, PhaseBase.GetReflectorCutoffOnFamilyBoundary(1, phase.Reflectors, phase.ReflectorFamilies));
        }

        [Fact]
        public void CountBeyondAllReflectorsIsCappedAndNoneStaysNone()
        {
            var phase = Phase();
            Assert.Equal(13, PhaseBase.GetReflectorCutoffOnFamilyBoundary(60, phase.Reflectors, phase.ReflectorFamilies));
            Assert.Equal(0, PhaseBase.GetReflectorCutoffOnFamilyBoundary(0, phase.Reflectors, phase.ReflectorFamilies));
        }
    }

    /// <summary>
    /// EBSD pattern geometry: Kikuchi bands drawn across the pattern, and the pattern centre
    /// between display and pattern units.
    /// </summary>
    public class EbsdPatternGeometryTests
    {
        [Fact]
        public void BandCentreLineCrossesThePatternAndFollowsItsRectangle()
        {
            // Normal straight down (90 degrees), 0.1 of the width below the centre.
            var band = new EbsdBand(Math.PI / 2, 0.1, 0.2, new Point(5, 5), false);

            var line = band.GetDisplayLines(new Size(100, 50));
            Assert.Equal(2, line.Length);
            AssertPoint(new Point(0, 35), line.OrderBy(p => p.X).First());
            AssertPoint(new Point(100, 35), line.OrderBy(p => p.X).Last());

            var shifted = band.GetDisplayLines(new Size(100, 50), new Rect(20, 10, 100, 50));
            AssertPoint(new Point(20, 45), shifted.OrderBy(p => p.X).First());
        }

        [Fact]
        public void BandOutsideThePatternHasNoLineAndNoShading()
        {
            var band = new EbsdBand(Math.PI / 2, 2.0, 0.2, new Point(5, 5), false);
            Assert.Empty(band.GetDisplayLines(new Size(100, 50)));
            Assert.Null(band.GetDisplayShadingArea(new Size(100, 50)));
        }

        [Fact]
        public void ShadingAreaLiesBetweenTheBandEdges()
        {
            var band = new EbsdBand(0, 0, 0.2, new Point(5, 5), false);
            var area = band.GetDisplayShadingArea(new Size(100, 100));
            Assert.Equal(4, area.Length);
            Assert.Equal(new[] { 40.0, 40.0, 60.0, 60.0 }, area.Select(p => Math.Round(p.X, 6)).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void PatternCentreGoesToTheDisplayAndBack()
        {
            var parameters = new EbsdProjectionParameters(0.5, 0.25, 0.6);
            var display = parameters.GetPatternCenterDisplayPoint(new Size(640, 480));
            AssertPoint(new Point(320, 120), display);
            AssertPoint(new Point(0.5, 0.25), EbsdProjectionParameters.GetPatternCenterFromDisplayPoint(display, new Size(640, 480)));
        }

        private static void AssertPoint(Point expected, Point actual)
        {
            Assert.Equal(expected.X, actual.X, 6);
            Assert.Equal(expected.Y, actual.Y, 6);
        }
    }

    /// <summary>
    /// Pole figures: the intensity shown under the mouse and the set's intensity scale.
    /// </summary>
    public class PoleFigureSetTests
    {
        [Fact]
        public void IntensityUnderThePointIsThatOfTheContourCellHoldingIt()
        {
            var figure = new Figure(0.5, 3.0,
                new ContourCell { Weight = 2.5, CellPoints = { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) } },
                new ContourCell { Weight = 1.5, CellPoints = { new Point(10, 0), new Point(20, 0), new Point(15, 10) } });
            var set = new PoleFigureSet("Fe", new[] { figure });

            set.UpdatePoleFigureInfo(new Point(15, 3), figure);
            Assert.True(set.CurrentPoleFigureInfo.Valid);
            Assert.Equal(1.5, set.CurrentPoleFigureInfo.Mud);

            set.UpdatePoleFigureInfo(new Point(19, 9), figure);
            Assert.False(set.CurrentPoleFigureInfo.Valid);
        }

        [Fact]
        public void ScaleRunsFromTheLowestToTheHighestFigure()
        {
            var set = new PoleFigureSet("Fe", new[] { new Figure(0.5, 3.0), new Figure(0.2, 2.0) });
            Assert.Equal(0.2, set.MinimumMUD);
            Assert.Equal(3.0, set.MaximumMUD);
            Assert.Equal(0.0, new PoleFigureSet("none", new IPoleFigureBase[0]).MaximumMUD);
        }

        [Fact]
        public void HexagonalDirectionsGetFourReducedIndicesAndPlanesTheThirdIndex()
        {
            Assert.Equal(new[] { 2, -1, -1, 0 }, MillerIndicesVisual.ToFourIndices(new[] { 1, 0, 0 }, false));
            Assert.Equal(new[] { 0, 0, 0, 1 }, MillerIndicesVisual.ToFourIndices(new[] { 0, 0, 1 }, false));
            Assert.Equal(new[] { 1, 0, -1, 2 }, MillerIndicesVisual.ToFourIndices(new[] { 1, 0, 2 }, true));
        }

        private sealed class Figure : IPoleFigureBase
        {
            public Figure(double minimum, double maximum, params ContourCell[] cells)
            {
                GlobalMinimumMUD = minimum;
                GlobalMaximumMUD = maximum;
                ContouredData = cells;
            }

            public string Label => "{100}";
            public Size Size => new Size(20, 20);
            public object Settings => null;
            public System.Collections.Generic.List<Point> Outline2D { get; } = new System.Collections.Generic.List<Point>();
            public SphereCircles2D SphereCircles2D { get; } = new SphereCircles2D();
            public System.Collections.Generic.IEnumerable<Annotation2D> Annotations2D => new Annotation2D[0];
            public System.Collections.Generic.IEnumerable<ContourCell> ContouredData { get; }
            public double GlobalMinimumMUD { get; }
            public double GlobalMaximumMUD { get; }
            public System.Collections.Generic.IEnumerable<Point> GetHighlighted(Euler orientation) => new Point[0];
            public int ScatteredDataArraySize() => 0;
            public void GetScatteredData(int[] pixels) { }
        }
    }

    /// <summary>
    /// The montage viewer redraws once for all the annotation changes gathered in an interval.
    /// </summary>
    public class MontageAnnotationChangeTests
    {
        [Fact]
        public void GatheredChangesNameEachImageOnceInTheOrderOfItsFirstChange()
        {
            // The rate limit combines the first held change with nothing (null).
            var first = new AccumulationEventArgs<string>(new AccumulationEventArgs<string>(null, new AccumulationEventArgs<string>("b")), new AccumulationEventArgs<string>("a"));
            var all = new AccumulationEventArgs<string>(first, new AccumulationEventArgs<string>(new AccumulationEventArgs<string>("b"), new AccumulationEventArgs<string>("c")));

            Assert.Equal(new[] { "b", "a", "c" }, all.AccumulatedEventArgs);
        }
    }
}
