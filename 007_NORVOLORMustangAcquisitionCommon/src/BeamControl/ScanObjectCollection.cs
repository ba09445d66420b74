using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// <see cref="IScanObjectCollection"/> defines an object that is in charge of holding a collection objects,
    /// derived from <see cref="IScanObject"/>, so that an instance of <see cref="IChordScanConfiguration"/>
    /// can sample certain...
    /// </summary>
    [DataContract(Name = "ScanObjectCollection", Namespace = "http://scanlab.example/beamcontrol")]
    [KnownType(typeof(ScanObject))]
    [KnownType(typeof(IScanObjectCollection))]
    public class ScanObjectCollection : IScanObjectCollection
    {
        /// <summary>
        /// Holds the scan objects themselves; this is the only list Json.NET writes, so lines are
        /// rebuilt from it after deserialization.
        /// </summary>
        [DataMember]
        [JsonProperty]
        private List<IScanObject> scanObjects = new List<IScanObject>();

        /// <summary>
        /// Flattened list of every line of every held object's shape, kept in step with scanObjects
        /// by each mutator so Lines need not walk the shapes. Sent over data contracts but skipped
        /// by JSON.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        private List<ILineScanShape> scanObjectsLines = new List<ILineScanShape>();


        /// <summary>
        /// Default contructor.
        /// </summary>
        public ScanObjectCollection()
        {
        }

        /// <summary>
        /// Rebuilds the line list from the held objects once deserialization has finished, where
        /// no lines came with the data (JSON skips them); a data contract line list is kept.
        /// </summary>
        /// <param name="context">Streaming context of the deserialization.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (scanObjectsLines != null && scanObjectsLines.Count > 0)
            {
                return;
            }

            scanObjectsLines = new List<ILineScanShape>();
            foreach (IScanObject obj in scanObjects)
            {
                if (obj?.Shape?.Lines != null)
                {
                    scanObjectsLines.AddRange(obj.Shape.Lines);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ScanObjectCollection"/> class with an initial collection of objects.
        /// </summary>
        /// <param name="scanObjects"><see cref="IEnumerable{IScanObject}"/> to initialize with.</param>
        public ScanObjectCollection(IEnumerable<IScanObject> scanObjects)
        {
            // Copies the input into a new list so later changes to the caller's sequence do not
            // reach this instance.
            this.scanObjects = new List<IScanObject>(scanObjects);

            // The source sequence is enumerated twice, once for the copy and once here, so it must
            // yield the same items each time.
            foreach (IScanObject obj in scanObjects)
            {
                // Objects without a shape add no lines but are still kept in scanObjects.
                if (obj.Shape != null)
                {
                    scanObjectsLines.AddRange(obj.Shape.Lines);
                }
            }

            // A collection built from a sequence is always frozen, so every mutator on it throws.
            Freeze();
        }

        /// <summary>
        /// Copy constructor.
        /// Copy the collection into a new instance, maintains or breaks the frozen state based on the flag passed.
        /// </summary>
        /// <param name="scanObjectCollection">Collection instance to base this instance on.</param>
        /// <param name="maintainFrozenState">
        /// "true" to have this instance maintain the same frozen state as the source;
        /// "false" otherwise.
        /// </param>
        public ScanObjectCollection(ScanObjectCollection scanObjectCollection, bool maintainFrozenState)
        {
            scanObjects = new List<IScanObject>(scanObjectCollection.ScanObjects);
            // Copies the line list directly rather than rebuilding it from the shapes, so the copy
            // carries the source's lines exactly as they stand.
            scanObjectsLines = new List<ILineScanShape>(scanObjectCollection.Lines);
            // With maintainFrozenState false, or a source not yet frozen, the copy starts unfrozen
            // and can be modified.
            if (maintainFrozenState && scanObjectCollection.IsFrozen)
            {
                Freeze();
            }
        }

        /// <summary>
        /// Toggles the state of this instance thereby not allowing modification and no longer requiring locking on access.
        /// </summary>
        public void Freeze()
        {
            // One-way: nothing in this class ever sets IsFrozen back to false.
            IsFrozen = true;
        }

        /// <summary>
        /// Gets the flag to indictae if this instance has been frozen.
        /// If true the collection is no longer modifiable and no longer requires
        /// locking when being accessed between threads.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public bool IsFrozen { get; private set; }

        /// <summary>
        /// Gets a read-only collection of <see cref="ILineScanShape"/> configured on the
        /// <see cref="IChordScanConfiguration"/> items in <see cref="ScanObjects"/>.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<ILineScanShape> Lines
        {
            get
            {
                // Wraps the live list, so a caller holding this view sees later changes made to an
                // unfrozen collection.
                return new System.Collections.ObjectModel.ReadOnlyCollection<ILineScanShape>(scanObjectsLines);
            }
        }

        /// <summary>
        /// Gets a read-only collection of <see cref="IScanObject"/> held in this instance.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<IScanObject> ScanObjects
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<IScanObject>(scanObjects);
            }
        }

        /// <summary>
        /// Total number of points in all shapes / lines.
        /// </summary>
        [JsonIgnore]
        public int TotalPoints
        {
            get
            {
                int totalPoints = 0;
                // Throws NullReferenceException if any held object or its Shape is null, even
                // though the mutators accept such objects.
                foreach (var scanObject in ScanObjects)
                {
                    // Sums each shape's own count, e.g. shapes with 100 and 250 points give 350.
                    totalPoints += scanObject.Shape.TotalPoints;
                }
                return totalPoints;
            }
        }

        /// <summary>
        /// Gets / sets the element at a certain index in this instance.
        /// </summary>
        /// <param name="index">Index to operatte on.</param>
        /// <returns><see cref="IScanObject"/> residing at the index passed.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the instance is frozen for "set" operations.</exception>
        public IScanObject this[int index]
        {
            get
            {
                return scanObjects[index];
            }

            set
            {
                // The frozen check runs before any list is touched, so a rejected set leaves both
                // lists unchanged.
                if (IsFrozen)
                {
                    throw new InvalidOperationException("Frozen");
                }
                else
                {
                    // remove from lines list
                    scanObjectsLines.RemoveAll(x => scanObjects[index]?.Shape?.Lines?.Contains(x) == true);

                    //  add new lines
                    if (value?.Shape?.Lines != null)
                    {
                        // Old lines are removed before the new ones are added; the reverse order
                        // would also strip new lines equal to old ones. New lines go to the end of
                        // the line list, not to the slot's position.
                        scanObjectsLines.AddRange(value.Shape.Lines);
                    }
                    // Replacing the object last keeps scanObjects[index] pointing at the old
                    // object while its lines are removed.
                    scanObjects[index] = value;
                }
            }
        }

        /// <summary>
        /// Gets the number of elements held in this instance.
        /// This property is a proxy to the underlyiong collection.
        /// </summary>
        public int Count
        {
            get
            {
                return scanObjects.Count;
            }
        }

        /// <summary>
        /// Gets the flag to indicate if this collection us readonly.
        /// If an instance of this class has been frozen, the collection is then readonly.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // IsReadOnly is always the frozen flag, so ICollection callers see the same rule
                // the mutators enforce.
                return IsFrozen;
            }
        }

        /// <summary>
        /// Adds elements to the end of this instance.
        /// This method is a proxy to the underlying collection.
        /// </summary>
        /// <param name="item">Item to add.</param>
        /// <exception cref="InvalidOperationException">Thrown if this instance is frozen.</exception>
        public void Add(IScanObject item)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("Frozen");
            }
            else
            {
                if (item?.Shape?.Lines != null)
                {
                    // Lines are appended before the object, so the line list follows insertion
                    // order, not list position.
                    scanObjectsLines.AddRange(item.Shape.Lines);
                }
                scanObjects.Add(item);
            }
        }

        /// <summary>
        /// Removes all elements from this instance.
        /// This method is a proxy to the underlying collection.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if this instance is frozen.</exception>
        public void Clear()
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("Frozen");
            }
            else
            {
                // Both lists are cleared together to keep the line list matching the objects.
                scanObjectsLines.Clear();
                scanObjects.Clear();
            }
        }

        /// <summary>
        /// Determines of a <see cref="IScanObject"/> is in this collection.
        /// </summary>
        /// <param name="item"><see cref="IScanObject"/> to find.</param>
        /// <returns>"true" if the <see cref="IScanObject"/> was found; "false" otherwise.</returns>
        public bool Contains(IScanObject item)
        {
            return scanObjects.Contains(item);
        }

        /// <summary>
        /// Copies this instance to a new array at the passed inedx.
        /// </summary>
        /// <param name="array">Array to copy to.</param>
        /// <param name="arrayIndex">INdex of the array to copy to.</param>
        public void CopyTo(IScanObject[] array, int arrayIndex)
        {
            scanObjects.CopyTo(array, arrayIndex);
        }

        /// <inheritdoc/>
        /// <summary>
        /// Gets a <see cref="IEnumerator{IScanObject}"/> to enumerate this instance.
        /// </summary>
        /// <returns><see cref="IEnumerator{IScanObject}"/> for this instance.</returns>
        public IEnumerator<IScanObject> GetEnumerator()
        {
            return scanObjects.GetEnumerator();
        }

        /// <summary>
        /// Determines the index of a specific item in this instance.
        /// </summary>
        /// <param name="item">Item to find.</param>
        /// <returns>Index of the item if found; otherwise -1.</returns>
        public int IndexOf(IScanObject item)
        {
            return scanObjects.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to this instance at the index soecified.
        /// </summary>
        /// <param name="index">Index to insert the new item at.</param>
        /// <param name="item">Item to insert.</param>
        /// <exception cref="InvalidOperationException">Thrown if this instance is frozen.</exception>
        public void Insert(int index, IScanObject item)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("Frozen");
            }
            else
            {
                // The new lines are appended to the end of the line list whatever the insert
                // index, so line order can differ from object order.
                if (item?.Shape?.Lines != null)
                {
                    scanObjectsLines.AddRange(item.Shape.Lines);
                }
                scanObjects.Insert(index, item);
            }
        }

        /// <summary>
        /// Removes the first occurrence of an item in this instance.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        /// <returns>"true" if item was successfully removed.</returns>
        /// <exception cref="InvalidOperationException">Thrown if this instance is frozen.</exception>
        public bool Remove(IScanObject item)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("Frozen");
            }
            else
            {
                if (item?.Shape?.Lines != null)
                {
                    // Removes every equal line, even if another held object's shape carries the
                    // same line, and does so even when the item itself is not in the collection.
                    scanObjectsLines.RemoveAll(x => item.Shape.Lines.Contains(x));
                }

                // Returns false when the item was absent, after its lines have already been
                // removed.
                return scanObjects.Remove(item);
            }
        }

        /// <summary>
        /// Removes the element at a specific index in this collection.
        /// </summary>
        /// <param name="index">Index of the <see cref="IScanObject"/> to remove.</param>
        /// <exception cref="InvalidOperationException">Thrown if this instance is frozen.</exception>
        public void RemoveAt(int index)
        {
            if (IsFrozen)
            {
                throw new InvalidOperationException("Frozen");
            }
            else
            {
                // ElementAtOrDefault gives null for an out-of-range index, so the line step is
                // skipped and RemoveAt below throws ArgumentOutOfRangeException.
                var item = scanObjects.ElementAtOrDefault(index);
                if (item?.Shape?.Lines != null)
                {
                    scanObjectsLines.RemoveAll(x => item.Shape.Lines.Contains(x));
                }

                scanObjects.RemoveAt(index);
            }
        }

        /// <summary>
        /// Non-generic enumerator required by IEnumerable; yields the same sequence as the generic
        /// one.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return scanObjects.GetEnumerator();
        }
    }
}
