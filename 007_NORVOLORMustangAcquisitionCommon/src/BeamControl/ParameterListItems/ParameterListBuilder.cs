/*
 * Turns scan shapes and per-object properties into a flat parameter list of beam-control items,
 * with each chord closed by a ChordStart item. Setter calls stage items in a working set keyed by
 * parameter id. SetStartChord then appends the staged items that Except keeps against the set of
 * items already sent, adds ChordStart, and merges the staged items into that sent set. The Add
 * overloads walk collection, object, shape and line in that order, and apply an object's
 * properties before its lines so they land in its first chord. The accumulated list is read
 * through ParameterList.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.ParameterListItems
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;

    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

    public class ParameterListBuilder
    {
        /// <summary>
        /// Maps each parameter id byte to a factory that rebuilds the matching item from its raw
        /// uint data through the uint constructor. It covers fourteen ids, including ChordLength,
        /// ChordTrigger and ChordStart, which the builder's constructor does not seed.
        /// </summary>
        internal static readonly Dictionary<byte, Func<uint, ParameterListItem>> ParameterListMap =
            new Dictionary<byte, Func<uint, ParameterListItem>>
                {
                    { (byte)ParameterId_BeamControl.ChordStartPause, v => new ChordStartPause(v) }, 
                    { (byte)ParameterId_BeamControl.RunUp, v => new RunUp(v) }, 
                    { (byte)ParameterId_BeamControl.ScanLag, v => new ScanLag(v) }, 
                    { (byte)ParameterId_BeamControl.StepX, v => new StepX(v) }, 
                    { (byte)ParameterId_BeamControl.StepY, v => new StepY(v) }, 
                    { (byte)ParameterId_BeamControl.ScanDirection, v => new ScanDirections(v) }, 
                    { (byte)ParameterId_BeamControl.Dwell, v => new Dwell(v) }, 
                    { (byte)ParameterId_BeamControl.MainsSync, v => new MainsSync(v) }, 
                    { (byte)ParameterId_BeamControl.Repeat, v => new ChordRepeat(v) }, 
                    { (byte)ParameterId_BeamControl.ChordStartX, v => new ChordStartX(v) }, 
                    { (byte)ParameterId_BeamControl.ChordStartY, v => new ChordStartY(v) }, 
                    { (byte)ParameterId_BeamControl.ChordLength, v => new ChordLength(v) }, 
                    { (byte)ParameterId_BeamControl.ChordTrigger, v => new ChordTrigger(v) }, 
                    { (byte)ParameterId_BeamControl.ChordStart, v => new ChordStart(v) }
                };

        /// <summary>
        /// Holds at most one item per parameter id. Adding an item whose id is already present
        /// replaces the earlier one, so the latest setter call wins.
        /// </summary>
        private class CoordSet
        {
            private Dictionary<Byte, ParameterListItem> set = new Dictionary<byte, ParameterListItem>();

            public void Add(ParameterListItem item)
            {
                set[item.IdentifierValue] = item;
            }

            /// <summary>
            /// Merges another set into this one item by item: ids in other overwrite the same ids
            /// here, and ids found only here are kept.
            /// </summary>
            public void Add(CoordSet other)
            {
                foreach (var item in other.set.Values)
                {
                    this.Add(item);
                }
            }

            /// <summary>
            /// Uses LINQ set difference with the items' own equality, so whether a restaged item
            /// with equal value counts as already sent depends on how ParameterListItem compares.
            /// The result is lazy and also drops duplicates.
            /// </summary>
            public IEnumerable<ParameterListItem> Except(CoordSet other)
            {
                return set.Values.Except(other.set.Values);
            }

            public void Clear()
            {
                this.set.Clear();
            }
        }

        /// <summary>
        /// Holds every item emitted by earlier SetStartChord calls, the latest per id. It is never
        /// cleared, so it spans all chords the builder has produced.
        /// </summary>
        private CoordSet current_cord_set = new CoordSet();
        /// <summary>
        /// Holds the items staged since the last SetStartChord. The constructor seeds it with
        /// eleven default items, so the first chord carries a full baseline of parameters.
        /// </summary>
        private CoordSet working_coord_set = new CoordSet();

        private ScanCoordinates scanCoordinates;
        private ParameterList parameterList = new ParameterList();

        public ParameterListBuilder(ScanCoordinates scanCoordinates)
        {
            this.scanCoordinates = scanCoordinates;

            working_coord_set.Add(new ChordStartPause());
            working_coord_set.Add(new RunUp());
            working_coord_set.Add(new ScanLag());
            working_coord_set.Add(new StepX());
            working_coord_set.Add(new StepY());
            working_coord_set.Add(new ScanDirections());
            working_coord_set.Add(new Dwell());
            working_coord_set.Add(new MainsSync());
            working_coord_set.Add(new ChordRepeat());
            working_coord_set.Add(new ChordStartX());
            working_coord_set.Add(new ChordStartY());
        }

        public void SetChordStartPause(ushort duration_us)
        {
            working_coord_set.Add(new ChordStartPause(duration_us));
        }

        public void SetRunUp(ushort pixels)
        {
            working_coord_set.Add(new RunUp(pixels));
        }

        public void SetScanLag(ScanLagMode scanLagMode, ushort scanLag_100ns)
        {
            working_coord_set.Add(new ScanLag(scanLagMode, scanLag_100ns));
        }

        public void SetStepSize(double normalized_x, double normalized_y)
        {
            // Step magnitudes take Math.Abs of the DAC offset, and the signs move into
            // ScanDirections. For example, normalized (-0.1, 0.2) stages both step sizes as
            // positive offsets and ScanDirections data 1 (X decreasing, Y increasing). Zero counts
            // as increasing.
            working_coord_set.Add(new StepX(Math.Abs(scanCoordinates.NormalizedSpaceToScanAreaDacOffset_X(normalized_x))));
            working_coord_set.Add(new StepY(Math.Abs(scanCoordinates.NormalizedSpaceToScanAreaDacOffset_Y(normalized_y))));
            ScanDirection x_dir = normalized_x >= 0 ? ScanDirection.Increasing : ScanDirection.Decreasing;
            ScanDirection y_dir = normalized_y >= 0 ? ScanDirection.Increasing : ScanDirection.Decreasing;
            working_coord_set.Add(new ScanDirections(x_dir, y_dir));
        }

        public void SetStepSize(Vector normalizedStep)
        {
            SetStepSize(normalizedStep.X, normalizedStep.Y);
        }

        public void SetDwell(ushort duration_us)
        {
            working_coord_set.Add(new Dwell(duration_us));
        }

        public void SetChordRepeat(ushort count)
        {
            working_coord_set.Add(new ChordRepeat(count));
        }

        public void SetChordStart(double normalized_x, double normalized_y)
        {
            // Offsets are cast to ushort, so the converted DAC offsets must lie within 0..65535 to
            // be stored as computed.
            working_coord_set.Add(new ChordStartX((ushort)scanCoordinates.NormalizedSpaceToScanAreaDacOffset_X(normalized_x)));
            working_coord_set.Add(new ChordStartY((ushort)scanCoordinates.NormalizedSpaceToScanAreaDacOffset_Y(normalized_y)));
        }

        public void SetChordStart(Point offset)
        {
            SetChordStart(offset.X, offset.Y);
        }

        public void SetChordLength(ushort pixels)
        {
            working_coord_set.Add(new ChordLength(pixels));
        }

        public void SetChordTrigger(ushort pixels)
        {
            working_coord_set.Add(new ChordTrigger(pixels));
        }

        public void SetMainsSync(MainsSyncMode mainsSyncMode)
        {
            working_coord_set.Add(new MainsSync(mainsSyncMode));
        }

        /// <summary>
        /// Closes a chord: it emits the staged difference, then ChordStart, then records the staged
        /// items as sent and empties the stage. A chord with nothing staged therefore emits just
        /// ChordStart.
        /// </summary>
        public void SetStartChord()
        {
            // Except is evaluated lazily, so it must be read here before current_cord_set absorbs
            // the working items below. Read afterwards, the difference would come out empty.
            parameterList.AddRange(working_coord_set.Except(current_cord_set));
            parameterList.Add(new ChordStart());
            current_cord_set.Add(working_coord_set);
            working_coord_set.Clear();
        }

        /// <summary>
        /// Each line becomes one chord: start point, optional step, length, and then SetStartChord.
        /// </summary>
        public void Add(ILineScanShape shape)
        {
            SetChordStart(shape.Offset);
            // A single-step line stages no step, so StepX, StepY and ScanDirections keep whatever
            // was last sent.
            if (shape.LineSteps > 1)
            {
                SetStepSize(shape.Step);
            }
            SetChordLength((ushort)shape.LineSteps);
            SetStartChord();
        }

        /// <summary>
        /// Emits one chord per line in the order Lines yields them; a shape with no lines adds
        /// nothing.
        /// </summary>
        public void Add(IScanShapeBase shape)
        {
            foreach(var line in shape.Lines)
            {
                Add(line);
            }
        }

        /// <summary>
        /// Properties are staged before the shape's lines, so they go out with the object's first
        /// chord rather than a later one.
        /// </summary>
        public void Add(IScanObject scanObject)
        {
            if (scanObject.Properties != null)
            {
                foreach(var property in scanObject.Properties)
                {
                    // Each property goes through both the string-keyed and the enum-keyed parser.
                    // Ids that neither parser knows are ignored, and if both matched one id, the
                    // enum path stages last and its item wins.
                    SetProperties(property);
                    SetPropertiesThroughEnum(property);
                }

            }
            Add(scanObject.Shape);
        }

        public void Add(IScanObjectCollection scanObjectCollection)
        {
            scanObjectCollection.Freeze();
            foreach(var scanObject in scanObjectCollection.ScanObjects)
            {
                Add(scanObject);
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification="NO, please remove rule - we linux people dont like screaming at eachother!")]
        private void SetPropertiesThroughEnum(PropertyObjectIdValuePair property)
        {
            ushort intResult = 0;
            // property.Value must be non-null, since both parsers call ToString on it before
            // looking at the id.
            string strValue = property.Value.ToString();
            BeamControlPropertyId parsedEnumProperty = BeamControlPropertyId.Unknown;

            // Enum.TryParse also accepts numeric strings, so an id whose text is a number parses
            // to that enum value even if it is undefined, and then falls to the default case.
            if(!Enum.TryParse<BeamControlPropertyId>(property.Id.ToString().ToLowerInvariant(), true, out parsedEnumProperty))
            {
                return;
            }


            switch (parsedEnumProperty)
            {
                case BeamControlPropertyId.Dwell_us:
                    // NumberStyles.Any with the invariant culture accepts forms such as "1,000" or
                    // "12.0". "12.5", negative values and values above 65535 fail and throw.
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetDwell(intResult);
                    break;

                case BeamControlPropertyId.ChordStartPause:
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetChordStartPause(intResult);
                    break;

                case BeamControlPropertyId.ChordRepeat:
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetChordRepeat(intResult);
                    break;

                case BeamControlPropertyId.ChordTriggerPixel:
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetChordTrigger(intResult);
                    break;

                case BeamControlPropertyId.MainsSyncMode:
                    MainsSyncMode mainsSyncMode;
                    // Matches names case-insensitively, and numeric text also parses. "Unknown"
                    // passes here but is rejected by the MainsSync constructor.
                    if(!Enum.TryParse<MainsSyncMode>(strValue, true, out mainsSyncMode))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to {1} PropertyValue: {2}",
                            property.Id.ToString().ToLowerInvariant(),
                            "MainsSyncMode",
                            strValue));
                    }

                    SetMainsSync(mainsSyncMode);
                    break;

                case BeamControlPropertyId.RunUpPixels:
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                             "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                             property.Id.ToString().ToLowerInvariant(),
                             strValue));
                    }

                    SetRunUp(intResult);
                    break;

                case BeamControlPropertyId.ScanLagConfiguration:
                    // This case needs the value to be a ScanLagConfiguration object; strings are
                    // not parsed.
                    ScanLagConfiguration parsedScanLagConfig = property.Value as ScanLagConfiguration;
                    if (parsedScanLagConfig == null)
                    {
                            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                             "Cannot cast propertyValue({0}) to {1}. PropertyValue: {2}",
                             property.Id.ToString().ToLowerInvariant(),
                             "ScanLagConfiguration",
                             strValue));
                    }

                    // Multiplying Duration_us by 10 converts microseconds to 100 ns units, so 12
                    // µs becomes 120. Durations up to 102.3 µs fit ScanLag's 0..1023 range.
                    SetScanLag(parsedScanLagConfig.Mode, (ushort)(parsedScanLagConfig.Duration_us * 10));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the default properties in the context of scanning
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase",Justification="NO, please remove rule - we linux people dont like screaming at eachother!")]
        private  void SetProperties(PropertyObjectIdValuePair property)
        {
            ushort intResult = 0;
            string strValue = property.Value.ToString();
            // Matches the lowercased id text against the fixed keys dwell, runup, repeat, trigger
            // and mainsync; any other id falls through to default silently.
            switch (property.Id.ToString().ToLowerInvariant())
            {
                case "dwell":
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetDwell(intResult);
                    break;

                case "runup":
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetRunUp(intResult);
                    break;

                case "repeat":
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetChordRepeat(intResult);
                    break;

                case "trigger":
                    if (!ushort.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to ushort. PropertyValue: {1}",
                            property.Id.ToString().ToLowerInvariant(),
                            strValue));
                    }

                    SetChordTrigger(intResult);
                    break;

                case "mainsync":
                    MainsSyncMode mainsSyncMode;
                    if (!Enum.TryParse<MainsSyncMode>(strValue, true, out mainsSyncMode))
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture,
                            "Cannot cast propertyValue({0}) to {1} PropertyValue: {2}",
                            property.Id.ToString().ToLowerInvariant(),
                            "MainsSyncMode",
                            strValue));
                    }

                    SetMainsSync(mainsSyncMode);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the builder's own list, so later Add calls keep appending to the object a caller
        /// already holds.
        /// </summary>
        public ParameterList ParameterList
        {
            get
            {
                return parameterList;
            }
        }
    }
}
