/*
 * Packs one acquisition event into a 16-bit word held in a BitVector32 and exposes its bit fields
 * as properties. The event type sits in bits 12–15. The spectrum, strobe, time and end-of-pixel
 * fields all start at bit 0, so they share the low bits. Equality compares the packed word and
 * then each decoded field.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.DataEvents
{
  public struct DataEvent
  {
    private BitVector32 _data;

    /// <summary>
    /// The short is widened to int with sign extension, so -1 sets all 32 bits; every property
    /// still reads only the low 16.
    /// </summary>
    public DataEvent(short data)
    {
      _data = new BitVector32(data);
    }

    /// <summary>
    /// The setter keeps only the low four bits, so every defined type value fits.
    /// </summary>
    public DataEventType EventType
    {
      get
      {
        return (DataEventType)_data[TypeSection];
      }
      set
      {
        _data[TypeSection] = (byte)value;
      }
    }

    /// <summary>
    /// Bits 0–11 are also used by TimeData and overlap StrobeChannel and EndOfPixelAcquisition, so
    /// setting this overwrites them.
    /// </summary>
    public short SpectrumChannel
    {
      get
      {
        return (short)_data[SpectrumSection];
      }
      set
      {
        if(value < 0 || value > 4095)
        {
          throw new ArgumentOutOfRangeException("value", "SpectrumChannel must be between 0 and 4095");
        }
        _data[SpectrumSection] = value;
      }
    }

    public byte StrobeChannel
    {
      get
      {
        return (byte)_data[StrobeSection];
      }
      set
      {
        if(value > 127)
        {
          throw new ArgumentOutOfRangeException("value", "StrobeChannel must be between 0 and 127");
        }
        _data[StrobeSection] = value;
      }
    }

    /// <summary>
    /// BitVector32 masks the value to 12 bits, so 4096 is stored as 0 and -1 as 4095.
    /// </summary>
    public short TimeData
    {
      get
      {
        return (short)_data[TimeSection];
      }
      set
      {
        _data[TimeSection] = value;
      }
    }

    /// <summary>
    /// The constructor re-reads these 16 bits, so new DataEvent(e.Data) reproduces every field of
    /// e.
    /// </summary>
    public short Data
    {
      get
      {
        return (short)_data.Data;
      }
    }

    public bool EndOfPixelAcquisition
    {
      get
      {
        if(_data[EndOfPixelAcquisitionSection] != 0)
        {
          return true;
        }
        return false;
      }
      set
      {
        if(value == true)
        {
          _data[EndOfPixelAcquisitionSection] = 1;
        }
        else
        {
          _data[EndOfPixelAcquisitionSection] = 0;
        }
      }
    }

    /// <summary>
    /// Unboxing throws for null or a non-DataEvent, and the catch returns false. Every later field
    /// lies within the 16 bits Data covers, so once Data matches the rest also match.
    /// </summary>
    public override bool Equals(object obj)
    {
      try
      {
        DataEvent dataEvent = (DataEvent)obj;
        if(dataEvent.Data != this.Data)
        {
          return false;
        }
        if(dataEvent.EndOfPixelAcquisition != this.EndOfPixelAcquisition)
        {
          return false;
        }
        if(dataEvent.SpectrumChannel != this.SpectrumChannel)
        {
          return false;
        }
        if(dataEvent.StrobeChannel != this.StrobeChannel)
        {
          return false;
        }
        if(dataEvent.TimeData != this.TimeData)
        {
          return false;
        }
        if(dataEvent.EventType != this.EventType)
        {
          return false;
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// ReferenceEquals boxes each struct separately, and a boxed struct is never null, so the
    /// result always comes from Equals.
    /// </summary>
    public static bool operator ==(DataEvent dataEvent1, DataEvent dataEvent2)
    {
      if(Object.ReferenceEquals(dataEvent1, dataEvent2))
      {
        return true;
      }
      if(((object)dataEvent1 == null) || ((object)dataEvent2 == null))
      {
        return false;
      }
      return dataEvent1.Equals(dataEvent2);
    }

    public static bool operator !=(DataEvent dataEvent1, DataEvent dataEvent2)
    {
      return (!(dataEvent1 == dataEvent2));
    }

    /// <summary>
    /// Channel 255 of a Spectrum event prints as "Spectrum, 0FF"; an undefined type such as 5
    /// prints as its number.
    /// </summary>
    public override String ToString()
    {
      return String.Format(CultureInfo.InvariantCulture, "{0}, {1:X3}", EventType, SpectrumChannel);
    }

    /// <summary>
    /// A section created without a previous one starts at bit 0. Only TypeSection is chained, after
    /// SpectrumSection, which places it at bits 12–15.
    /// </summary>
    private static readonly BitVector32.Section SpectrumSection = BitVector32.CreateSection(4095);
		private static readonly BitVector32.Section StrobeSection = BitVector32.CreateSection(127);
		private static readonly BitVector32.Section TimeSection = BitVector32.CreateSection(4095);
		private static readonly BitVector32.Section EndOfPixelAcquisitionSection = BitVector32.CreateSection(1);
		private static readonly BitVector32.Section TypeSection = BitVector32.CreateSection(15, SpectrumSection);

    #region enums

    /// <summary>
    /// Values must stay within 0–15 to fit the four-bit TypeSection.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification="Not a bitfield")]
    public enum DataEventType
    {
      None = 0,
      Spectrum = 1,
      Strobe = 2,
      PixelTag = 3,
      RejectEvent = 4,
      LiveTimeData = 8,
      TimeDataValid = 9,
      RealTimeData = 12,
      Aborted = 14,
      ScanBroken = 15
    }

    #endregion
  }
}
