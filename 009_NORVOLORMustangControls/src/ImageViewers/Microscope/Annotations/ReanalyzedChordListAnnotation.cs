/*
 * Chord-list annotation that also holds a reanalysed chord list and can draw either the union of
 * both lists or the reanalysed chords alone. Union geometry is cached only while both lists are
 * frozen.
 */
using NORVOLOR.Mustang.Data;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class ReanalyzedChordListAnnotation : ChordListAnnotation
    {
        #region Fields

        private ChordList reanalyzedChordList;
        private PathGeometry cachedGeometry;
        /// <summary>
        /// The source chord list the cached geometry was built from, compared by reference to
        /// detect a replaced ChordList.
        /// </summary>
        private ChordList cachedSourceChordList;

        #endregion

        #region Concrete properties


        public ChordList ReanalyzedChordList
        {
            get
            {
                return reanalyzedChordList;
            }

            set
            {
                if (reanalyzedChordList == value)
                {
                    return;
                }

                reanalyzedChordList = value;
                cachedGeometry = null; // Invalidate cached geometry
                RaisePropertyChanged("ReanalyzedChordList");
            }
        }

        /// <summary>
        /// Generates a geometry for the chords of the original ChordList and the alternatively analyzed 
        /// reanalyzedChordList.
        /// </summary>
        /// <returns>A geometry for the chords interpolated by a line.</returns>
        /// <remarks>Uses the Geometry.Combine method.</remarks>
        public override PathGeometry GeneratePathGeometry()
        {
            // ReanalyzedChordList must be set before this call. If either list is not frozen, its
            // content may still change, so the geometry is rebuilt on every call.
            if (!(reanalyzedChordList.IsFrozen && ChordList.IsFrozen))
            {
                return GeneratePathGeometry(reanalyzedChordList, ChordList);
            }
            // The cache is rebuilt when it was cleared by a new reanalysed list or when ChordList
            // now refers to a different object.
            if (cachedGeometry == null || !ReferenceEquals(cachedSourceChordList, ChordList))
            {
                cachedGeometry = GeneratePathGeometry(reanalyzedChordList, ChordList);
                cachedSourceChordList = ChordList;
            }

            // Callers get a clone, so changes they make to the returned geometry cannot alter the
            // cached copy.
            return cachedGeometry.Clone();
        }

        public PathGeometry GenerateReanalyzedPathGeometry()
        {
            // Returns the base class's geometry, without this class's union with the reanalysed
            // chords.
            return base.GeneratePathGeometry();
        }

        private static PathGeometry GeneratePathGeometry(ChordList reanalyzedChordList, ChordList sourceChordList)
        {
            Geometry geometrySource = CreateChordsGeometryPixels(sourceChordList);
            Geometry geometryAlt = CreateChordsGeometryPixels(reanalyzedChordList);
            TransformGroup transformations = GetPixelsToNormalisedTransform(sourceChordList);
            // The union is formed in pixel space, and the transform derived from the source list
            // is then applied to the combined result, so both sets of chords share the source
            // list's scaling.
            return Geometry.Combine(geometrySource, geometryAlt, GeometryCombineMode.Union, transformations);
        }

        public PathGeometry GenerateReanalyzedOnlyPathGeometry()
        {
            ChordList chordList = this.ReanalyzedChordList;
            Geometry geometry = CreateChordsGeometryPixels(chordList);
            // Unlike the union, this uses the reanalysed list's own transform, then flattens the
            // result into a PathGeometry.
            geometry.Transform = GetPixelsToNormalisedTransform(chordList);
            return geometry.GetFlattenedPathGeometry();
        }
        #endregion
    }
}
