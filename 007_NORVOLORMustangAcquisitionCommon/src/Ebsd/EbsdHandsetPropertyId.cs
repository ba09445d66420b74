/*
 * Lists the properties of an EBSD handset and tags each one with the Property attribute: button
 * events, debug and display text, identity, button counters, buzzer and LED timing, and sensed
 * voltages and temperature. Members are serialized by name for both data contracts and Json.NET,
 * so renaming a member changes the wire form. The button events follow a fixed numbering: button n
 * has down = 3n−2, hold-time-expired = 3n−1 and up = 3n. For example, button 4 uses 10, 11 and 12,
 * and the stop button, as button 5, uses 13, 14 and 15.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.DeviceIdentity;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    /// <summary>
    /// The handset uses the same contract namespace as the other EBSD enums, with its own Name.
    /// </summary>
    [DataContract(Namespace="http://schemas.devices.example/saturn/common/ebsd", Name="EbsdHandsetPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EbsdHandsetPropertyId
    {
        // Empty, e.g. not set
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// The fifteen button event members set only DisplayString and no ValueType.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Button 1 down")]
        Button_1_Down = 1,

        [EnumMember]
        [Property(DisplayString = "Button 1 hold time expired")]
        Button_1_HoldTimeExpired = 2,

        [EnumMember]
        [Property(DisplayString = "Button 1 up")]
        Button_1_Up = 3,

        [EnumMember]
        [Property(DisplayString = "Button 2 down")]
        Button_2_Down = 4,

        [EnumMember]
        [Property(DisplayString = "Button 2 hold time expired")]
        Button_2_HoldTimeExpired = 5,

        [EnumMember]
        [Property(DisplayString = "Button 2 up")]
        Button_2_Up = 6,

        [EnumMember]
        [Property(DisplayString = "Button 3 down")]
        Button_3_Down = 7,

        [EnumMember]
        [Property(DisplayString = "Button 3 hold time expired")]
        Button_3_HoldTimeExpired = 8,

        [EnumMember]
        [Property(DisplayString = "Button 3 up")]
        Button_3_Up = 9,

        [EnumMember]
        [Property(DisplayString = "Button 4 down")]
        Button_4_Down = 10,

        [EnumMember]
        [Property(DisplayString = "Button 4 hold time expired")]
        Button_4_HoldTimeExpired = 11,

        [EnumMember]
        [Property(DisplayString = "Button 4 up")]
        Button_4_Up = 12,
        
        /// <summary>
        /// The stop button keeps the 3n numbering pattern as button 5, although its member names
        /// use Stop instead of a number.
        /// </summary>
        [EnumMember]
        [Property(DisplayString = "Button 5 (stop) down")]
        Button_Stop_Down = 13,
        
        [EnumMember]
        [Property(DisplayString = "Button 5 (stop) hold time expired")]
        Button_Stop_HoldTimeExpired = 14,
        
        [EnumMember]
        [Property(DisplayString = "Button 5 (stop) up")]
        Button_Stop_Up = 15,

        [EnumMember]
        [Property(ValueType = typeof(string), DisplayString = "Debug output")]
        DebugOutput = 16,

        /// <summary>
        /// StringDictionary comes from System.Collections.Specialized and stores its keys in lower
        /// case, so key lookups ignore case.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(StringDictionary), DisplayString = "Current text on display")]
        DisplayText = 17,

        [EnumMember]
        [Property(ValueType = typeof(HardwareId), DisplayString = "Hardware id")]
        HardwareId = 18,

        /// <summary>
        /// This is a plain byte and ushort here, while the detector enum declares the same two
        /// properties as nullable.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(byte), DisplayString = "Hardware revision")]
        HardwareRevision = 19,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Software version")]
        SoftwareVersion = 20,

        /// <summary>
        /// The counters are named 0 to 4, whereas the event members are named 1 to 4 plus Stop, and
        /// nothing here ties a counter to an event member.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Button0 Count")]
        Button0Count = 21,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Button1 Count")]
        Button1Count = 22,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Button2 Count")]
        Button2Count = 23,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Button3 Count")]
        Button3Count = 24,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Button4 Count")]
        Button4Count = 25,

        [EnumMember]
        [Property(ValueType = typeof(bool), DisplayString = "Flood Display")]
        FloodDisplay = 26,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Repeat Count")]
        BuzzerRepeatCount = 27,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Time On", Units = "ms")]
        BuzzerTimeOn = 28,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "Buzzer Time Off", Units = "ms")]
        BuzzerTimeOff = 29,

        /// <summary>
        /// The LED group declares Time Off (31) before Time On (32), which is the reverse of the
        /// buzzer's On (28) then Off (29).
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "LED Repeat Count")]
        LedRepeatCount = 30,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "LED Time Off", Units = "ms")]
        LedTimeOff = 31,

        [EnumMember]
        [Property(ValueType = typeof(ushort), DisplayString = "LED Time On", Units = "ms")]
        LedTimeOn = 32,

        /// <summary>
        /// FormatString "f2" is the standard .NET fixed-point format with two decimals, so 24.0
        /// displays as "24.00".
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "24V Sense", Units="V", FormatString="f2")]
        Sense24V = 33,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "3.3V Sense", Units = "V", FormatString = "f2")]
        Sense3V3 = 34,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "5V Sense", Units = "V", FormatString = "f2")]
        Sense5V = 35,

        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "15V Sense", Units = "V", FormatString = "f2")]
        Sense15V = 36,

        /// <summary>
        /// The board revision is a float with Units "V" and f2 formatting, like the voltage senses.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Board Revision", Units = "V", FormatString = "f2")]
        SenseBoardRev = 37,

        /// <summary>
        /// The temperature's unit string is written as "oC" here, while the detector enum uses
        /// "°C".
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "Temperature Sense", Units = "oC", FormatString = "f2")]
        SenseTemperature = 38,

        /// <summary>
        /// This is the last member, at 39, with no trailing comma.
        /// </summary>
        [EnumMember]
        [Property(ValueType = typeof(float), DisplayString = "3.3VL Sense", Units = "V", FormatString = "f2")]
        Sense3VL3 = 39
    }

}
