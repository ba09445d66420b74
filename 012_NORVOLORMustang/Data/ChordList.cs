using System;
using System.Collections.ObjectModel;
using System.Windows;
using NORVOLOR.Mustang.Data.Regions;

namespace NORVOLOR.Mustang.Data
{
    /// <summary>
    /// The chords (pixel runs) of a region of an image whose pixels are PixelSize wide and start at
    /// Offset, in image units. Once frozen it no longer changes, so views may cache what they draw
    /// from it.
    /// </summary>
    public class ChordList : Collection<Chord>
    {
        public double PixelSize { get; set; }

        public Point Offset { get; set; }

        public bool IsFrozen { get; private set; }

        public void Freeze()
        {
            IsFrozen = true;
        }

        protected override void InsertItem(int index, Chord item)
        {
            ThrowIfFrozen();
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Chord item)
        {
            ThrowIfFrozen();
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            ThrowIfFrozen();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            ThrowIfFrozen();
            base.ClearItems();
        }

        private void ThrowIfFrozen()
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("The chord list is frozen.");
            }
        }
    }
}
