/*
 * Checks EBSD logic that runs without a display. It covers a publisher that logs a notification it
 * cannot deliver and a cut-off that keeps reflector families whole. It also covers Kikuchi band
 * lines and shading in display coordinates, the pattern centre's round trip between units, and a
 * pole figure set's hit test and intensity range. The notification test sits in a collection with
 * parallel runs turned off. The other classes are independent, and the private Figure class
 * returns fixed limits and cells.
 */
using System;
using System.Linq;
using System.Windows;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.Crystallography;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;
using NORVOLOR.Mustang.EBSD.DataAnalysis.PoleFigure;
using NORVOLOR.Mustang.EbsdProcessing.SystemCalibration;
using NORVOLOR.Mustang.Notification.Interfaces;
using Xunit;

namespace NORVOLOR.Controls.Tests
{
    /// <summary>
    /// The notification test runs alone: Mono's WCF threads running beside other tests have crashed
    /// the test host.
    /// </summary>
    [CollectionDefinition(nameof(NotificationPublisherTests), DisableParallelization = true)]
    public class NotificationPublisherCollection
    {
    }

    /// <summary>
    /// A notification with no service to take it is logged as a warning, not thrown.
    /// </summary>
    [Collection(nameof(NotificationPublisherTests))]
    public class NotificationPublisherTests
    {
        [Fact]
        public void NotificationToAnAbsentServiceIsLoggedOnceAsAWarning()
        {
            // The appender is attached to the logger named after the publisher's type, so the
            // single-event assertion counts only that logger's output. Configured is set because a
            // log4net hierarchy that is not marked configured treats every level as disabled and
            // would drop the warning.
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            var log = new MemoryAppender();
            ((Logger)hierarchy.GetLogger(typeof(NotificationPublisher).FullName)).AddAppender(log);
            hierarchy.Configured = true;

            // The sphere plot warns of low memory this way; nothing listens at the default address here.
            using (var publisher = new NotificationPublisher())
            {
                // The publisher is disposed at the end of the using block before the log is read,
                // so a warning raised while it shuts down would also be counted. The expected
                // message joins the two leading numbers as 78/1 and ends with the second text
                // argument.
                publisher.SendNotification(new NotificationDataPublished(78, 1, new DisplayString("Not enough memory"),
                    "low memory", DateTime.Now, Severity.Warning));
            }

            var warning = Assert.Single(log.GetEvents());
            Assert.Equal(Level.Warn, warning.Level);
            Assert.Equal("Notification 78/1 not delivered: low memory", warning.RenderedMessage);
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
            // Worked through the families of 3, 4 and 6: a count of 4 falls inside the second
            // family (reflectors 4 to 7), so it rounds up to 7. A count of 7 is already a boundary
            // and stays. A count of 1 lies in the first family and becomes 3.
            Assert.Equal(7, PhaseBase.GetReflectorCutoffOnFamilyBoundary(4, phase.Reflectors, phase.ReflectorFamilies));
            Assert.Equal(7, PhaseBase.GetReflectorCutoffOnFamilyBoundary(7, phase.Reflectors, phase.ReflectorFamilies));
            Assert.Equal(3, PhaseBase.GetReflectorCutoffOnFamilyBoundary(1, phase.Reflectors, phase.ReflectorFamilies));
        }

        [Fact]
        public void CountBeyondAllReflectorsIsCappedAndNoneStaysNone()
        {
            var phase = Phase();
            // A count of 60 exceeds the 13 reflectors and is capped at the last boundary. A count
            // of 0 asks for none and is not rounded up to the first family's 3.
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

            // Trace: the normal points down, so the centre line is horizontal at half the height
            // plus a tenth of the width, 25 + 0.1 × 100 = 35. It spans x from 0 to 100 and yields
            // exactly two end points.
            var line = band.GetDisplayLines(new Size(100, 50));
            Assert.Equal(2, line.Length);
            AssertPoint(new Point(0, 35), line.OrderBy(p => p.X).First());
            AssertPoint(new Point(100, 35), line.OrderBy(p => p.X).Last());

            // With a display rectangle at (20, 10) and the pattern's own size, the same line moves
            // by that offset and starts at (20, 45).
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
            // A normal angle of 0 gives a vertical band through x = 50. Its edges sit 10 either
            // side, at 40 and 60 for a band width of 0.2 of 100. Each edge crosses the top and the
            // bottom, which gives four corners.
            var band = new EbsdBand(0, 0, 0.2, new Point(5, 5), false);
            var area = band.GetDisplayShadingArea(new Size(100, 100));
            Assert.Equal(4, area.Length);
            Assert.Equal(new[] { 40.0, 40.0, 60.0, 60.0 }, area.Select(p => Math.Round(p.X, 6)).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void PatternCentreGoesToTheDisplayAndBack()
        {
            // Centre (0.5, 0.25) on 640 × 480: x is 0.5 × 640 = 320 and y is 0.25 × 480 = 120,
            // each scaled by its own dimension. The static reverse call must return the original
            // fractions.
            var parameters = new EbsdProjectionParameters(0.5, 0.25, 0.6);
            var display = parameters.GetPatternCenterDisplayPoint(new Size(640, 480));
            AssertPoint(new Point(320, 120), display);
            AssertPoint(new Point(0.5, 0.25), EbsdProjectionParameters.GetPatternCenterFromDisplayPoint(display, new Size(640, 480)));
        }

        /// <summary>
        /// Compares to six decimal places, because the band geometry goes through trigonometry and
        /// exact doubles cannot be expected.
        /// </summary>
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
            // The first cell is the 10 × 10 square at the origin with weight 2.5. The second is a
            // triangle with base 10 to 20 and apex (15, 10), with weight 1.5.
            var figure = new Figure(0.5, 3.0,
                new ContourCell { Weight = 2.5, CellPoints = { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10) } },
                new ContourCell { Weight = 1.5, CellPoints = { new Point(10, 0), new Point(20, 0), new Point(15, 10) } });
            var set = new PoleFigureSet("Fe", new[] { figure });

            // At y = 3 the triangle spans x from 11.5 to 18.5, so (15, 3) takes its weight of 1.5.
            // At y = 9 it spans only 14.5 to 15.5, so (19, 9) lies in no cell and the info turns
            // invalid.
            set.UpdatePoleFigureInfo(new Point(15, 3), figure);
            Assert.True(set.CurrentPoleFigureInfo.Valid);
            Assert.Equal(1.5, set.CurrentPoleFigureInfo.Mud);

            set.UpdatePoleFigureInfo(new Point(19, 9), figure);
            Assert.False(set.CurrentPoleFigureInfo.Valid);
        }

        [Fact]
        public void ScaleRunsFromTheLowestToTheHighestFigure()
        {
            // The limits are taken across figures: 0.2 comes from the second figure's minimum and
            // 3.0 from the first figure's maximum. A set with no figures reports a maximum of 0.
            var set = new PoleFigureSet("Fe", new[] { new Figure(0.5, 3.0), new Figure(0.2, 2.0) });
            Assert.Equal(0.2, set.MinimumMUD);
            Assert.Equal(3.0, set.MaximumMUD);
            Assert.Equal(0.0, new PoleFigureSet("none", new IPoleFigureBase[0]).MaximumMUD);
        }

        /// <summary>
        /// Reports the given limits and cells, a fixed label and a fixed size; every other member
        /// returns an empty or zero value.
        /// </summary>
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
}
