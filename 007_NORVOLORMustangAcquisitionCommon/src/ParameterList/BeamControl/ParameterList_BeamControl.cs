/*
 * Turns scan shapes and beam-control property changes into parameter list items, and defines the
 * item types that pack each value into a data word. Property setters and shape lines both add
 * items to a working set. For each line, the builder writes its chord start, step and length, then
 * flushes the working items that the current set does not already hold into the parameter list,
 * followed by a chord start item. It then merges the working set into the current set and clears
 * it. Property changes made before a line is added are therefore sent together with that line's
 * chord. ParameterListMap rebuilds items from a byte id and a raw value.
 */
using System;
using System.Collections.Generic;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.BeamControl
{
	internal static class ParameterListBuilder_BeamControl
	{
		/// <summary>
		/// Emits one chord for one line: it sets the start position, step, direction and length in
		/// the working set, then flushes them with SetStartChord.
		/// </summary>
		private static void Add(ILineScanShape shape, ParameterListPropertySet currentPropertySet, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates, ParameterList parameterList)
		{
			// Precondition: overscan must already be folded into Offset and LineSteps, so any
			// non-zero overscan here means the line was not prepared and is rejected.
			if (shape.OverScanStart != 0 || shape.OverScanEnd != 0)
			{
				throw new InvalidOperationException("Lines should have been adjusted for overscan by the time the parameter list is built");
			}
			SetChordStart(shape.Offset, workingPropertySet, scanCoordinates);
			// A line of one step, or zero, has no movement, so a zero step is written instead of
			// shape.Step; with a zero vector SetStepSize also adds no ScanDirections item.
			if (shape.LineSteps > 1)
			{
				SetStepSize(shape.Step, workingPropertySet, scanCoordinates);
			}
			else
			{
				SetStepSize(new System.Windows.Vector(0, 0), workingPropertySet, scanCoordinates);
			}
			SetChordLength((ushort)shape.LineSteps, workingPropertySet);
			// Must come last: it flushes everything set above for this line and appends the chord
			// start.
			SetStartChord(currentPropertySet, workingPropertySet, parameterList);
		}

		/// <summary>
		/// Each entry in shape.Lines becomes one chord, in enumeration order, and every chord ends
		/// with its own chord start item.
		/// </summary>
		internal static void Add(IScanShapeBase shape, ParameterListPropertySet currentPropertySet, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates, ParameterList parameterList)
		{
			foreach (ILineScanShape line in shape.Lines)
			{
				Add(line, currentPropertySet, workingPropertySet, scanCoordinates, parameterList);
			}
		}

		/// <summary>
		/// Adds items built by their parameterless constructors, so the working set carries an
		/// entry for each of these six parameters before any property is set. ChordStartPause is
		/// the only one whose constructor shown here passes an explicit data value (0).
		/// </summary>
		internal static void AddDefaultParameters(ParameterListPropertySet workingPropertySet)
		{
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordStartPause());
			workingPropertySet.Add(new ParameterListItem_BeamControl_RunUp());
			workingPropertySet.Add(new ParameterListItem_BeamControl_ScanLag());
			workingPropertySet.Add(new ParameterListItem_BeamControl_Dwell_us());
			workingPropertySet.Add(new ParameterListItem_BeamControl_MainsSync());
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordRepeat());
		}

		/// <summary>
		/// Unboxing needs the exact boxed type, so only double, ushort and int are accepted; a
		/// boxed float, long or uint reaches the throw.
		/// </summary>
		private static double ConvertToDoubleOrThrow(BeamControlPropertyId propertyId, object propertyValue)
		{
			if (propertyValue is double)
			{
				double ret = (double)propertyValue;
				return ret;
			}

			if (propertyValue is ushort)
			{
				ushort ret = (ushort)propertyValue;
				return ret;
			}

			if (propertyValue is int)
			{
				int ret = (int)propertyValue;
				return ret;
			}

			throw new InvalidCastException(string.Format("Cannot cast propertyValue ({0}) to double, propertyValue: {1}, type: {2}", propertyId, propertyValue, propertyValue.GetType()));
		}

		/// <summary>
		/// Accepts boxed uint, ushort or int. An int is converted with a plain (uint) cast.
		/// </summary>
		private static uint ConvertToUIntOrThrow(BeamControlPropertyId propertyId, object propertyValue)
		{
			if (propertyValue is uint)
			{
				uint ret = (uint)propertyValue;
				return ret;
			}

			if (propertyValue is ushort)
			{
				ushort ret = (ushort)propertyValue;
				return ret;
			}

			if (propertyValue is int)
			{
				int ret = (int)propertyValue;
				return (uint)ret;
			}

			throw new InvalidCastException(string.Format("Cannot cast propertyValue ({0}) to uint, propertyValue: {1}, type: {2}", propertyId, propertyValue, propertyValue.GetType()));
		}

		private static void SetChordLength(ushort pixels, ParameterListPropertySet workingPropertySet)
		{
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordLength(pixels));
		}

		private static void SetChordRepeat(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			// The uint constructor is chosen here, so the value goes through GetDataValue rather
			// than SetDataValue.
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordRepeat(ConvertToUIntOrThrow(BeamControlPropertyId.ChordRepeat, propertyValue)));
		}

		private static void SetChordStart(double normalized_x, double normalized_y, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates)
		{
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordStartX((ushort)scanCoordinates.NormalizedSpaceToScanAreaDacOffset_X(normalized_x)));
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordStartY((ushort)scanCoordinates.NormalizedSpaceToScanAreaDacOffset_Y(normalized_y)));
		}

		private static void SetChordStart(System.Windows.Point offset, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates)
		{
			SetChordStart(offset.X, offset.Y, workingPropertySet, scanCoordinates);
		}

		private static void SetChordStartPause(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordStartPause(ConvertToUIntOrThrow(BeamControlPropertyId.ChordStartPause, propertyValue)));
		}

		private static void SetChordTrigger(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			workingPropertySet.Add(new ParameterListItem_BeamControl_ChordTrigger(ConvertToUIntOrThrow(BeamControlPropertyId.ChordTriggerPixel, propertyValue)));
		}

		private static void SetDwell_us(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			// Adding 0.5 before truncating to uint rounds non-negative values to the nearest
			// microsecond: 12.4 gives 12 and 12.5 gives 13.
			workingPropertySet.Add(new ParameterListItem_BeamControl_Dwell_us((uint)(ConvertToDoubleOrThrow(BeamControlPropertyId.Dwell_us, propertyValue) + 0.5)));
		}

		private static void SetMainsSync(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			MainsSyncMode mode;
			// Only a boxed MainsSyncMode is accepted; any other type, including a numeric wire
			// code, throws.
			if (propertyValue is MainsSyncMode)
			{
				mode = (MainsSyncMode)propertyValue;
			}
			else
			{
				throw new System.InvalidCastException(string.Format("Cannot cast propertyValue ({0}) to {1}.  PropertyValue: {2}", BeamControlPropertyId.MainsSyncMode, "MainsSyncMode", propertyValue));
			}

			workingPropertySet.Add(new ParameterListItem_BeamControl_MainsSync(mode));
		}

		/// <summary>
		/// Routes one property change to its setter, which adds an item to the working set only.
		/// Returns true if the id was handled and false for any other id, leaving the sets
		/// untouched. The change reaches the parameter list only when the next line is added.
		/// </summary>
		internal static bool SetProperty_BeamControl(BeamControlPropertyId propertyId, object propertyValue, ParameterListPropertySet currentPropertySet, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates)
		{
			switch (propertyId)
			{
				case BeamControlPropertyId.ChordRepeat:
					SetChordRepeat(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.ChordStartPause:
					SetChordStartPause(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.ChordTriggerPixel:
					SetChordTrigger(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.Dwell_us:
					SetDwell_us(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.MainsSyncMode:
					SetMainsSync(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.RunUpPixels:
					SetRunUp(propertyValue, workingPropertySet);
					return true;
				case BeamControlPropertyId.ScanLagConfiguration:
					SetScanLag(propertyValue, workingPropertySet);
					return true;
				default:
					{
						return false;
					}
			}
		}

		private static void SetRunUp(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			// The checked cast throws OverflowException above 65535, and it selects the ushort
			// constructor, which also rejects anything above 127. For example, 200 passes the cast
			// but fails in the constructor.
			workingPropertySet.Add(new ParameterListItem_BeamControl_RunUp(checked((ushort)ConvertToUIntOrThrow(BeamControlPropertyId.RunUpPixels, propertyValue))));
		}

		private static void SetScanLag(object propertyValue, ParameterListPropertySet workingPropertySet)
		{
			ScanLagConfiguration configuration = propertyValue as ScanLagConfiguration;
			if (configuration == null)
			{
				throw new System.InvalidCastException(string.Format("Cannot cast propertyValue ({0}) to {1}.  PropertyValue: {2}", BeamControlPropertyId.ScanLagConfiguration, "ScanLagConfiguration", propertyValue));
			}

			// Multiplying by 10 turns microseconds into tenths of a microsecond, which
			// ScanLagDuration later multiplies by 100 to show in nanoseconds. For example, 25 us
			// gives 250, which is shown as 25000 ns. The constructor rejects scaled values above
			// 1023.
			workingPropertySet.Add(new ParameterListItem_BeamControl_ScanLag(configuration.Mode, (ushort)(configuration.Duration_us * 10)));
		}

		/// <summary>
		/// The order is required. The difference against the current set is taken before the
		/// working set is merged into it; otherwise every working item would already be present and
		/// nothing would be emitted. Clearing the working set last gives the next chord an empty
		/// set of pending changes.
		/// </summary>
		private static void SetStartChord(ParameterListPropertySet currentPropertySet, ParameterListPropertySet workingPropertySet, ParameterList parameterList)
		{
			// Adds the working items that Except does not match in the current set, so a value
			// already sent for an earlier chord is not repeated.
			parameterList.AddRange(workingPropertySet.Except(currentPropertySet));
			parameterList.Add(new ParameterListItem_BeamControl_ChordStart());
			currentPropertySet.Add(workingPropertySet);
			workingPropertySet.Clear();
		}

		private static void SetStepSize(double normalized_x, double normalized_y, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates)
		{
			// Only magnitudes go into StepX and StepY; the sign of each component is carried
			// separately by the ScanDirections item below.
			workingPropertySet.Add(new ParameterListItem_BeamControl_StepX(Math.Abs(scanCoordinates.NormalizedSpaceToScanAreaDacOffset_X(normalized_x))));
			workingPropertySet.Add(new ParameterListItem_BeamControl_StepY(Math.Abs(scanCoordinates.NormalizedSpaceToScanAreaDacOffset_Y(normalized_y))));
			// A zero step has no direction, so no ScanDirections item is added and the one from
			// the previous chord stays in effect in the current set.
			if ((normalized_x != 0) || (normalized_y != 0))
			{
				// Zero counts as increasing. For example, a step of (-0.01, 0) gives X Decreasing
				// and Y Increasing, which encodes as 1.
				var scanDirectionX = normalized_x >= 0 ? ScanDirection.Increasing : ScanDirection.Decreasing;
				var scanDirectionY = normalized_y >= 0 ? ScanDirection.Increasing : ScanDirection.Decreasing;
				workingPropertySet.Add(new ParameterListItem_BeamControl_ScanDirections(scanDirectionX, scanDirectionY));
			}
		}

		private static void SetStepSize(System.Windows.Vector normalizedStep, ParameterListPropertySet workingPropertySet, ScanCoordinates scanCoordinates)
		{
			SetStepSize(normalizedStep.X, normalizedStep.Y, workingPropertySet, scanCoordinates);
		}

		/// <summary>
		/// Keyed by the byte value of each ParameterId_BeamControl member. Each factory calls the
		/// item's uint constructor, so a raw value is wrapped through GetDataValue without the
		/// range checks of the typed constructors. There are 14 entries.
		/// </summary>
		internal static readonly Dictionary<byte, Func<uint, ParameterListItem>> ParameterListMap = new Dictionary<byte, Func<uint, ParameterListItem>>()
		{
			{ (byte)ParameterId_BeamControl.ChordStartPause, (v) => new ParameterListItem_BeamControl_ChordStartPause(v) },
			{ (byte)ParameterId_BeamControl.RunUp, (v) => new ParameterListItem_BeamControl_RunUp(v) },
			{ (byte)ParameterId_BeamControl.ScanLag, (v) => new ParameterListItem_BeamControl_ScanLag(v) },
			{ (byte)ParameterId_BeamControl.StepX, (v) => new ParameterListItem_BeamControl_StepX(v) },
			{ (byte)ParameterId_BeamControl.StepY, (v) => new ParameterListItem_BeamControl_StepY(v) },
			{ (byte)ParameterId_BeamControl.ScanDirection, (v) => new ParameterListItem_BeamControl_ScanDirections(v) },
			{ (byte)ParameterId_BeamControl.Dwell_us, (v) => new ParameterListItem_BeamControl_Dwell_us(v) },
			{ (byte)ParameterId_BeamControl.MainsSync, (v) => new ParameterListItem_BeamControl_MainsSync(v) },
			{ (byte)ParameterId_BeamControl.Repeat, (v) => new ParameterListItem_BeamControl_ChordRepeat(v) },
			{ (byte)ParameterId_BeamControl.ChordStartX, (v) => new ParameterListItem_BeamControl_ChordStartX(v) },
			{ (byte)ParameterId_BeamControl.ChordStartY, (v) => new ParameterListItem_BeamControl_ChordStartY(v) },
			{ (byte)ParameterId_BeamControl.ChordLength, (v) => new ParameterListItem_BeamControl_ChordLength(v) },
			{ (byte)ParameterId_BeamControl.ChordTrigger, (v) => new ParameterListItem_BeamControl_ChordTrigger(v) },
			{ (byte)ParameterId_BeamControl.ChordStart, (v) => new ParameterListItem_BeamControl_ChordStart(v) },
		};
	}

	/// <summary>
	/// Like the other item types below, it has three constructors: a parameterless one that takes
	/// only the id, a uint one that passes the raw value through GetDataValue, and a typed one that
	/// range-checks or encodes the value and then calls SetDataValue.
	/// </summary>
	public sealed class ParameterListItem_BeamControl_ChordLength : ParameterListItem
	{
		public ParameterListItem_BeamControl_ChordLength() : base(ParameterId_BeamControl.ChordLength)
		{
		}

		public ParameterListItem_BeamControl_ChordLength(uint value) : base(ParameterId_BeamControl.ChordLength, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordLength(ushort pixels) : base(ParameterId_BeamControl.ChordLength)
		{
			SetDataValue(pixels);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord length, length: {0} pixels ({1})", this.Data, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_ChordRepeat : ParameterListItem
	{
		public ParameterListItem_BeamControl_ChordRepeat() : base(ParameterId_BeamControl.Repeat)
		{
		}

		public ParameterListItem_BeamControl_ChordRepeat(uint value) : base(ParameterId_BeamControl.Repeat, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordRepeat(ushort count) : base(ParameterId_BeamControl.Repeat)
		{
			SetDataValue(count);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord repeat, count: {0} ({1})", this.Data, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_ChordStart : ParameterListItem
	{
		/// <summary>
		/// A parameterless chord start always carries data 1. SetStartChord appends this form after
		/// each chord's parameters.
		/// </summary>
		public ParameterListItem_BeamControl_ChordStart() : base(ParameterId_BeamControl.ChordStart)
		{
			base.SetDataValue(1);
		}

		public ParameterListItem_BeamControl_ChordStart(uint value) : base(ParameterId_BeamControl.ChordStart, ParameterListItem.GetDataValue(value))
		{
		}

		public override string ToString()
		{
			return string.Format("Beam control chord start, data: {0} ({1})", this.Data, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_ChordStartPause : ParameterListItem
	{
		/// <summary>
		/// Unlike most defaults here, the data value is set explicitly to 0, which
		/// AddDefaultParameters relies on for the pause.
		/// </summary>
		public ParameterListItem_BeamControl_ChordStartPause() : base(ParameterId_BeamControl.ChordStartPause, (ushort)0)
		{
		}

		public ParameterListItem_BeamControl_ChordStartPause(uint value) : base(ParameterId_BeamControl.ChordStartPause, ParameterListItem.GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordStartPause(ushort duration_us) : base(ParameterId_BeamControl.ChordStartPause)
		{
			SetDataValue(duration_us);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord start pause, duration: {0}us ({1})", this.Data, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_ChordStartX : ParameterListItem
	{
		public ParameterListItem_BeamControl_ChordStartX() : base(ParameterId_BeamControl.ChordStartX)
		{
		}

		public ParameterListItem_BeamControl_ChordStartX(uint value) : base(ParameterId_BeamControl.ChordStartX, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordStartX(ushort position) : base(ParameterId_BeamControl.ChordStartX)
		{
			SetDataValue(position);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord start (X), dac position: {0} ({1})", this.Data, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_ChordStartY : ParameterListItem
	{
		public ParameterListItem_BeamControl_ChordStartY() : base(ParameterId_BeamControl.ChordStartY)
		{
		}

		public ParameterListItem_BeamControl_ChordStartY(uint value) : base(ParameterId_BeamControl.ChordStartY, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordStartY(ushort position) : base(ParameterId_BeamControl.ChordStartY)
		{
			SetDataValue(position);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord start (Y), dac position: {0} ({1})", this.Data, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_ChordTrigger : ParameterListItem
	{
		public ParameterListItem_BeamControl_ChordTrigger() : base(ParameterId_BeamControl.ChordTrigger)
		{
		}

		public ParameterListItem_BeamControl_ChordTrigger(uint value) : base(ParameterId_BeamControl.ChordTrigger, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_ChordTrigger(ushort pixels) : base(ParameterId_BeamControl.ChordTrigger)
		{
			SetDataValue(pixels);
		}

		public override string ToString()
		{
			return string.Format("Beam control chord trigger, length: {0} pixels ({1})", this.Data, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_Dwell_us : ParameterListItem
	{
		public ParameterListItem_BeamControl_Dwell_us() : base(ParameterId_BeamControl.Dwell_us)
		{
		}

		public ParameterListItem_BeamControl_Dwell_us(uint value) : base(ParameterId_BeamControl.Dwell_us, GetDataValue(value))
		{
		}

		public ParameterListItem_BeamControl_Dwell_us(ushort duration_us) : base(ParameterId_BeamControl.Dwell_us)
		{
			SetDataValue(duration_us);
		}

		public override string ToString()
		{
			return string.Format("Beam control dwell, duration: {0}us ({1})", this.Data, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_MainsSync : ParameterListItem
	{
		public ParameterListItem_BeamControl_MainsSync() : base(ParameterId_BeamControl.MainsSync)
		{
		}

		public ParameterListItem_BeamControl_MainsSync(uint value) : base(ParameterId_BeamControl.MainsSync, GetDataValue(value))
		{
		}

		/// <summary>
		/// Unknown is rejected before the switch. The wire codes do not follow the enum order:
		/// Disabled is 0, Internal_50Hz is 1, Internal_60Hz is 2 and ExternalSense is 3.
		/// </summary>
		public ParameterListItem_BeamControl_MainsSync(MainsSyncMode mainsSyncMode) : base(ParameterId_BeamControl.MainsSync)
		{
			if (mainsSyncMode == MainsSyncMode.Unknown)
			{
				throw new ArgumentException("Should have a value", "mainsSyncMode");
			}

			ushort value;
			switch (mainsSyncMode)
			{
				case MainsSyncMode.Disabled:
					value = 0;
					break;
				case MainsSyncMode.ExternalSense:
					value = 3;
					break;
				case MainsSyncMode.Internal_50Hz:
					value = 1;
					break;
				case MainsSyncMode.Internal_60Hz:
					value = 2;
					break;
				default:
					throw new ArgumentException("Unidentified mains sync mode", "mainsSyncMode");
			}

			SetDataValue(value);
		}

		/// <summary>
		/// Maps the stored wire code back to a mode for ToString, using the reverse lookup in
		/// MainsSync.
		/// </summary>
		private MainsSyncMode MainsSyncMode
		{
			get
			{
				return Saturn.BeamControl.ParameterListItems.MainsSync.GetModeFromWireCode(Data);
			}
		}

		public override string ToString()
		{
			return string.Format("Beam control mains sync, mode: {0} ({1})", this.MainsSyncMode, ToStringSimple());
		}
	}

	public sealed class ParameterListItem_BeamControl_RunUp : ParameterListItem
	{
		public ParameterListItem_BeamControl_RunUp() : base(ParameterId_BeamControl.RunUp)
		{
		}

		public ParameterListItem_BeamControl_RunUp(uint value) : base(ParameterId_BeamControl.RunUp, GetDataValue(value))
		{
		}

		/// <summary>
		/// Only this typed constructor enforces the 0..127 range; the uint constructor used by
		/// ParameterListMap does not check it.
		/// </summary>
		public ParameterListItem_BeamControl_RunUp(ushort pixels) : base(ParameterId_BeamControl.RunUp)
		{
			if (pixels > 127)
			{
				throw new ArgumentException(string.Format("RunUp pixel value should be in the interval 0..127, requested: {0}", pixels), "pixels");
			}

			SetDataValue(pixels);
		}

		public override string ToString()
		{
			return string.Format("Beam control run up, {0} pixels ({1})", this.Data, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_ScanDirections : ParameterListItem
	{
		public ParameterListItem_BeamControl_ScanDirections() : base(ParameterId_BeamControl.ScanDirection)
		{
		}

		public ParameterListItem_BeamControl_ScanDirections(uint value) : base(ParameterId_BeamControl.ScanDirection, GetDataValue(value))
		{
		}

		/// <summary>
		/// Bit 0 set means X is decreasing and bit 1 set means Y is decreasing. For example, both
		/// decreasing gives 3, and only Y decreasing gives 2.
		/// </summary>
		public ParameterListItem_BeamControl_ScanDirections(ScanDirection directionX, ScanDirection directionY) : base(ParameterId_BeamControl.ScanDirection)
		{
			if (directionX == ScanDirection.Unknown)
			{
				throw new ArgumentException("Should have a value", "directionX");
			}

			if (directionY == ScanDirection.Unknown)
			{
				throw new ArgumentException("Should have a value", "directionY");
			}

			SetDataValue((ushort)
				(
				  (directionX == ScanDirection.Increasing ? 0x00 : 0x01) |
				  (directionY == ScanDirection.Increasing ? 0x00 : 0x02)
				));
		}

		/// <summary>
		/// Reads back bit 0 as written by the direction constructor.
		/// </summary>
		public ScanDirection ScanDirection_X
		{
			get
			{
				if ((Data & 0x1) == 1)
				{
					return ScanDirection.Decreasing;
				}

				return ScanDirection.Increasing;
			}
		}

		/// <summary>
		/// Reads back bit 1 as written by the direction constructor.
		/// </summary>
		public ScanDirection ScanDirection_Y
		{
			get
			{
				if ((Data & 0x2) == 2)
				{
					return ScanDirection.Decreasing;
				}

				return ScanDirection.Increasing;
			}
		}

		public override string ToString()
		{
			return string.Format("Beam control scan direction, X: {0}, Y: {1} ({2})", this.ScanDirection_X, this.ScanDirection_Y, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_ScanLag : ParameterListItem
	{
		public ParameterListItem_BeamControl_ScanLag() : base(ParameterId_BeamControl.ScanLag)
		{
		}

		public ParameterListItem_BeamControl_ScanLag(uint value) : base(ParameterId_BeamControl.ScanLag, GetDataValue(value))
		{
		}

		/// <summary>
		/// The mode sits in bits 10 and 11 (Disabled 0, SlowScan 1, FastScan 2) and the duration in
		/// bits 0 to 9. For example, FastScan with 250 gives (2 &lt;&lt; 10) | 250 = 2298.
		/// </summary>
		public ParameterListItem_BeamControl_ScanLag(ScanLagMode scanLagMode, ushort scanLagDuration) : base(ParameterId_BeamControl.ScanLag)
		{
			if (scanLagDuration > 0x3ff)
			{
				throw new ArgumentException(string.Format("Value should be in the interval 0..1023, requested: {0}", scanLagDuration), "scanLagDuration");
			}

			ushort value;
			switch (scanLagMode)
			{
				case ScanLagMode.Disabled:
					value = 0;
					break;
				case ScanLagMode.FastScan:
					value = 2;
					break;
				case ScanLagMode.SlowScan:
					value = 1;
					break;
				case ScanLagMode.Unknown:
				default:
					throw new ArgumentException(string.Format("Unidentified scan lag mode: {0}", scanLagMode), "scanLagMode");
			}

			SetDataValue((ushort)((value << 10) | scanLagDuration));
		}

		/// <summary>
		/// The low 10 bits hold tenths of a microsecond; multiplying by 100 gives nanoseconds for
		/// display. For example, 250 gives 25000.
		/// </summary>
		private ushort ScanLagDuration
		{
			get
			{
				return (ushort)((Data & 0x3ff) * 100);
			}
		}

		/// <summary>
		/// Adds 1 to the two-bit mode field before casting it to ScanLagMode.
		/// </summary>
		private ScanLagMode ScanLagMode
		{
			get
			{
				return (ScanLagMode)(((Data >> 10) & 0x3) + 1);
			}
		}

		public override string ToString()
		{
			return string.Format("Beam control scan lag, duration: {0}ns, Mode: {1} ({2})", this.ScanLagDuration, this.ScanLagMode, ToStringSimple());
		}
	}
	public sealed class ParameterListItem_BeamControl_StepX : ParameterListItem
	{
		/// <summary>
		/// The step is an 11.5 fixed-point number of DAC steps: 11 integer bits and 5 fraction bits
		/// in thirty-seconds. 128 therefore means 4 whole DAC steps.
		/// </summary>
		private const ushort DefaultValue = 128;
		/// <summary>
		/// Chosen so that the largest accepted step still fits: 2047.9840625 * 32 = 65535.49, which
		/// rounds to 65535, the largest ushort.
		/// </summary>
		private const double MaxStepSizeNormalize = 2047.9840625;

		public ParameterListItem_BeamControl_StepX() : base(ParameterId_BeamControl.StepX, DefaultValue)
		{
		}

		public ParameterListItem_BeamControl_StepX(uint value) : base(ParameterId_BeamControl.StepX, GetDataValue(value))
		{
		}

		/// <summary>
		/// Builds the fixed-point word from its parts. For example, dacSteps 3 and fraction 8 give
		/// (3 &lt;&lt; 5) | 8 = 104, which is 3.25 DAC steps.
		/// </summary>
		public ParameterListItem_BeamControl_StepX(ushort dacSteps, ushort fraction) : base(ParameterId_BeamControl.StepX)
		{
			if (dacSteps > 2047)
			{
				throw new ArgumentException(string.Format("StepX dacSteps value should be in the interval 0..2047, requested: {0}", dacSteps), "dacSteps");
			}

			if (fraction > 31)
			{
				throw new ArgumentException(string.Format("StepX fraction value should be in the interval 0..31, requested: {0}", fraction), "fraction");
			}

            ushort value = (ushort)((dacSteps << 5) | fraction);
			SetDataValue(value);
		}

		/// <summary>
		/// Scales by 32 and rounds to the nearest thirty-second. For example, 3.25 gives 104, and
		/// 0.01 gives 0.32, which rounds to 0. Negative values are rejected, so SetStepSize passes
		/// magnitudes.
		/// </summary>
		public ParameterListItem_BeamControl_StepX(double stepSize) : base(ParameterId_BeamControl.StepX)
		{
			if ((stepSize > MaxStepSizeNormalize) || (stepSize < 0))
			{
				throw new ArgumentException(string.Format("Value outside the valid interval: {0}", stepSize), "stepSize");
			}

			ushort steps = (ushort)System.Math.Round(stepSize * 0x20);
			SetDataValue(steps);
		}

		/// <summary>
		/// Dividing by 32 drops the five fraction bits, so for any 16-bit data word this equals
		/// IntegerPart.
		/// </summary>
		private ushort DacStepSize
		{
			get
			{
				return (ushort)(Data / 0x20);
			}
		}

		private ushort FractionPart
		{
			get
			{
				return (ushort)(Data & 0x1f);
			}
		}

		private ushort IntegerPart
		{
			get
			{
				return (ushort)((Data >> 5) & 0x7fF);
			}
		}

		public override string ToString()
		{
			return string.Format("Beam control step (X), dac step size: {0}, int: {1}, frac: {2} ({3})", DacStepSize, IntegerPart, FractionPart, ToStringSimple());
		}
	}
}
