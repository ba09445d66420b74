/*
 * Checks the geometry of scan shapes and the byte form of the parameter lists built from them.
 * Rectangles, line lists and an over-scanned line are checked for their points, line offsets and
 * translation, and a parameter list is written to bytes and read back through the serializer's hex
 * and Base64 helpers. Doubles are compared to nine decimal places because sums of 0.1 steps are
 * not exact in binary.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System.IO;
    using System.Linq;
    using System.Windows;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers;
    using Xunit;

    /// <summary>
    /// Scan shapes and the parameter lists built from them.
    /// </summary>
    public class ScanAndParameterListTests
    {
        [Fact]
        public void AlternatingRectangle_ScansEverySecondLineBackwards()
        {
            // Three points per line, two lines: the first runs x = 0.1, 0.2, 0.3; the alternating
            // second line starts at x 0.3 and y 0.1 + 0.1 = 0.2 and steps back by −0.1.
            var rectangle = new RectangleScanShape(new Point(0.1, 0.1), new Vector(0.1, 0), 3, new Vector(0, 0.1), 2, Direction.Alternating);

            var lines = rectangle.Lines.ToList();

            Assert.Equal(6, rectangle.Points.Count());
            Assert.Equal(0.1, lines[0].Step.X, 9);
            Assert.Equal(-0.1, lines[1].Step.X, 9);
            Assert.Equal(0.3, lines[1].Offset.X, 9);
            Assert.Equal(0.2, lines[1].Offset.Y, 9);
        }

        [Fact]
        public void LineList_IsTranslatedLineByLine()
        {
            var list = new LineScanShapeList(new ILineScanShape[] { new LineScanShape(new Point(0.1, 0.1), new Vector(0.1, 0), 3), new LineScanShape(new Point(0.1, 0.5), new Vector(0.1, 0), 2) });

            var moved = (LineScanShapeList)list.Translate(new Vector(0.2, 0));

            Assert.Equal(5, moved.TotalPoints);
            // Index 3 is the first point of the second line, because the first line holds indices
            // 0 to 2; moved by 0.2, it sits at (0.1 + 0.2, 0.5).
            Assert.Equal(0.3, moved.PositionAt(3).X, 9);
            Assert.Equal(0.5, moved.PositionAt(3).Y, 9);
        }

        [Fact]
        public void LineWithOverScan_KeepsItsOverScanOnceInLinesAndTranslation()
        {
            // The test expects the two trailing counts to add points, 10 + 2 + 3 = 15, and the
            // start to move back two steps, 0.5 − 2 × 0.01 = 0.48.
            var line = new LineScanShape(new Point(0.5, 0.5), new Vector(0.01, 0), 10, 2, 3);

            var part = line.Lines.Single();
            var moved = line.Translate(new Vector(0.1, 0));

            Assert.Equal(15, part.TotalPoints);
            Assert.Equal(0.48, part.Offset.X, 9);
            // After translation the count is still 15 and the offset is 0.48 + 0.1 = 0.58, so the
            // over-scan is not applied a second time.
            Assert.Equal(15, moved.TotalPoints);
            Assert.Equal(0.58, moved.Offset.X, 9);
        }

        [Fact]
        public void ParameterList_IsWrittenToBytesAndReadBack()
        {
            var builder = new ParameterListBuilder(new ScanCoordinates(4096, 4096, 0, 0));
            builder.Add(new LineScanShape(new Point(0.25, 0.5), new Vector(0.01, 0), 10));
            var list = builder.ParameterList;

            var stream = new MemoryStream();
            new ParameterSerializer(stream).Write(list);
            var bytes = stream.ToArray();
            // The reader works on bytes that went to hex and back, so the comparison below also
            // proves that the hex conversion loses nothing.
            var reader = new ParameterSerializer(new MemoryStream(ParameterSerializer.FromHexString(ParameterSerializer.ToHexString(bytes, 0, bytes.Length))));
            // Calls Read once for each parameter in the list, in order.
            var items = list.Parameters.Select(p => reader.Read()).ToList();

            Assert.Equal(list.Values, items.Select(i => i.Value));
            Assert.IsType<ChordStart>(items.Last());
            Assert.Equal(bytes, ParameterSerializer.FromBase64(ParameterSerializer.ToBase64(bytes, 0, bytes.Length)));
        }

        [Fact]
        public void Tolerance_TellsAValueFromItsNegation()
        {
            Assert.True(0.5.IsWIthinTolerance(0.55, 0.1));
            // 0.55 is 0.05 from 0.5 and inside the 0.1 tolerance; −0.5 is 1.0 away, so a
            // comparison of magnitudes alone would not pass this test.
            Assert.False(0.5.IsWIthinTolerance(-0.5, 0.1));
        }
    }
}
