/*
 * These tests cover ChordList and Chord. They check pixel totals, lookup by value and a
 * DataContract round trip of a disc's chords. They check that a Chord rejects lengths below one
 * and compares by value. They check that the list's enumerator can be cloned at its position and
 * fails once the list changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Management.RegionOfInterest;
using Xunit;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Management.Tests
{
    public class ChordListTests
    {
        /// <summary>
        /// The chords of a disc of radius 3 centred on pixel (10, 10): one chord a raster row.
        /// </summary>
        private static ChordList Disc()
        {
            var chords = new ChordList();
            for (int y = 7; y <= 13; y++)
            {
                // half is floor(sqrt(9 - dy^2)), which gives chord lengths 1, 5, 5, 7, 5, 5, 1 for
                // dy from -3 to 3. For example, at dy = 1, sqrt(8) is 2.83, so half is 2 and the
                // chord runs from x 8 for 5 pixels.
                var half = (int)Math.Sqrt(9 - (y - 10) * (y - 10));
                chords.Add(new Chord(10 - half, y, 2 * half + 1));
            }
            return chords;
        }

        [Fact]
        public void ChordsOfARasterRegionCountItsPixelsAndTravelAsADataContract()
        {
            var disc = Disc();
            Assert.Equal(7, disc.Count);
            Assert.Equal(1 + 5 + 5 + 7 + 5 + 5 + 1, disc.TotalPixels);
            // Row y = 10 is the fourth chord added, and IndexOf finds it by value, not by
            // reference.
            Assert.Equal(3, disc.IndexOf(new Chord(7, 10, 7)));
            Assert.Contains(new Chord(10, 13, 1), disc);

            var serializer = new DataContractSerializer(typeof(ChordList));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, disc);
            // The stream is rewound before reading because WriteObject leaves it at its end.
            stream.Position = 0;
            var copy = (ChordList)serializer.ReadObject(stream);
            Assert.Equal(disc, copy);
        }

        [Fact]
        public void AChordNeedsAPositiveLengthAndEqualsByValue()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new Chord(0, 0, 0));
            // The Length setter applies the same check as the constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new Chord(1, 2, 3).Length = -1);
            Assert.True(new Chord(1, 2, 3) == new Chord(1, 2, 3));
            Assert.True(new Chord(1, 2, 3) != new Chord(2, 1, 3));
            // Comparing with null returns false rather than throwing. An object of another type,
            // even one with matching text, is not equal.
            Assert.False(new Chord(1, 2, 3) == null);
            Assert.False(new Chord(1, 2, 3).Equals("X=1, Y=2, Length=3"));
        }

        [Fact]
        public void EnumeratorFailsOnAChangedListAndItsCloneKeepsItsPlace()
        {
            var disc = Disc();
            var enumerator = ((IEnumerable<Chord>)disc).GetEnumerator();
            // Current throws before the first MoveNext.
            Assert.Throws<InvalidOperationException>(() => ((IEnumerator)enumerator).Current);
            enumerator.MoveNext();
            enumerator.MoveNext();
            // Two MoveNext calls place the enumerator on disc[1]. The clone keeps that place while
            // the original moves on, and it then advances on its own.
            var clone = (IEnumerator<Chord>)((ICloneable)enumerator).Clone();
            Assert.Equal(disc[1], clone.Current);
            enumerator.MoveNext();
            Assert.True(clone.MoveNext());
            Assert.Equal(disc[2], clone.Current);

            // Removing a chord invalidates the original enumerator and its clone alike.
            disc.RemoveAt(0);
            Assert.Throws<InvalidOperationException>(() => enumerator.MoveNext());
            Assert.Throws<InvalidOperationException>(() => clone.Reset());
        }
    }
}
