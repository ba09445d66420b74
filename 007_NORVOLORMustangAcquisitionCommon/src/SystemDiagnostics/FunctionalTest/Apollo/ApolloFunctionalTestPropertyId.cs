/*
 * Enumerates every reading and digital line that the functional test can report, and tags each
 * identifier with a Property attribute giving a display label, the type of value stored under it
 * and, for analog readings, a unit and a numeric format. The enum holds no values itself; it only
 * names keys and carries, per key, the type and presentation details declared in its attribute.
 * Both the data-contract and JSON serializers write these members by name, so a member's name is
 * part of the stored and transmitted form, while its number is what remains when the enum is cast
 * to an integer. Numbers are fixed explicitly and leave gaps (1 to 4, 64 to 68 and 148 to 151 are
 * unused), so adding a member cannot shift the values of the ones after it.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.FunctionalTest.Apollo
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Io;

  /// <summary>
  /// The explicit Name keeps the data-contract name fixed even if the CLR type is renamed, and
  /// StringEnumConverter makes JSON carry member names such as "CPLDVersion" rather than 5, so
  /// renaming a member breaks both formats for data already written, while renumbering matters to
  /// code that stores or casts the integer.
  /// </summary>
  [DataContract(Namespace = "http://datacontracts.example/saturn/common/functionaltest", Name = "ApolloFunctionalTestPropertyId")]
    [JsonConverter(typeof(StringEnumConverter))]                
    public enum ApolloFunctionalTestPropertyId
  {
    /// <summary>
    /// Unknown takes the implicit value 0, which is also default(ApolloFunctionalTestPropertyId),
    /// so an unset field of this type reads as Unknown; it is the one member without a Property
    /// attribute, so it has no label or value type.
    /// </summary>
    [EnumMember]
    Unknown,

    /// <summary>
    /// Values jump from 0 to 5 here; CPLDVersion is the only key whose ValueType is string, so the
    /// declared type differs from member to member and has to be checked per key rather than
    /// assumed.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "CPLD Version", ValueType = typeof(string))]
    CPLDVersion = 5,

    /// <summary>
    /// ED_MODULE_COUNT and ED_FIRST_LOCATION are the only int-typed keys; every other typed member
    /// is string, IoState, float or double.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Ed Module Count", ValueType = typeof(int))]
    ED_MODULE_COUNT = 6,

    [EnumMember]
    [Property(DisplayString = "Ed Module First Location", ValueType = typeof(int))]
    ED_FIRST_LOCATION = 7,

    /// <summary>
    /// From here most IoState entries carry a display label ending in a GPIO index from 0 to 7, and
    /// the index restarts with each group, for example TEST_RESTORE_1K_SEL1 (8) and
    /// ATTENTION_TEST_DET1 (16) both show GPIO 0, so only the enum value, not the index in the
    /// label, identifies a line.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_1K_SEL1  (GPIO 0)", ValueType = typeof(IoState))]
    TEST_RESTORE_1K_SEL1 = 8,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_1K_SEL2  (GPIO 1)", ValueType = typeof(IoState))]
    TEST_RESTORE_1K_SEL2 = 9,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_1K_SEL3  (GPIO 2)", ValueType = typeof(IoState))]
    TEST_RESTORE_1K_SEL3 = 10,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_1K_SEL4  (GPIO 3)", ValueType = typeof(IoState))]
    TEST_RESTORE_1K_SEL4 = 11,

    /// <summary>
    /// The 51R selectors continue the same run as the 1K selectors, taking GPIO 4 to 7, so members
    /// 8 to 15 label one complete run of eight indices.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_51R_SEL1  (GPIO 4)", ValueType = typeof(IoState))]
    TEST_RESTORE_51R_SEL1 = 12,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_51R_SEL2  (GPIO 5)", ValueType = typeof(IoState))]
    TEST_RESTORE_51R_SEL2 = 13,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_51R_SEL3  (GPIO 6)", ValueType = typeof(IoState))]
    TEST_RESTORE_51R_SEL3 = 14,

    [EnumMember]
    [Property(DisplayString = "TEST_RESTORE_51R_SEL4  (GPIO 7)", ValueType = typeof(IoState))]
    TEST_RESTORE_51R_SEL4 = 15,

    /// <summary>
    /// This group labels only GPIO 0 to 4, five lines from 16 to 20, before the analog readings
    /// begin at 21.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "ATTENTION_TEST_DET1  (GPIO 0)", ValueType = typeof(IoState))]
    ATTENTION_TEST_DET1 = 16,

    [EnumMember]
    [Property(DisplayString = "ATTENTION_TEST_DET2  (GPIO 1)", ValueType = typeof(IoState))]
    ATTENTION_TEST_DET2 = 17,

    [EnumMember]
    [Property(DisplayString = "ATTENTION_TEST_DET3  (GPIO 2)", ValueType = typeof(IoState))]
    ATTENTION_TEST_DET3 = 18,

    [EnumMember]
    [Property(DisplayString = "ATTENTION_TEST_DET4  (GPIO 3)", ValueType = typeof(IoState))]
    ATTENTION_TEST_DET4 = 19,

    [EnumMember]
    [Property(DisplayString = "ATTENTION_TEST_DET26W  (GPIO 4)", ValueType = typeof(IoState))]
    ATTENTION_TEST_DET26W = 20,

    /// <summary>
    /// Analog readings from here declare double with Units "V" and FormatString "0.000"; read as a
    /// .NET custom numeric format, "0.000" always shows three decimals, so 1.23456 displays as
    /// 1.235 and 2 as 2.000.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Test Restore Detector 1", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_DET1 = 21,

    [EnumMember]
    [Property(DisplayString = "Test Restore Detector 2", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_DET2 = 22,

    [EnumMember]
    [Property(DisplayString = "Test Restore Detector 3", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_DET3 = 23,

    [EnumMember]
    [Property(DisplayString = "Test Restore Detector 4", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_DET4 = 24,

    [EnumMember]
    [Property(DisplayString = "Test Restore 26W Detector 1", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_26WDET1 = 25,

    [EnumMember]
    [Property(DisplayString = "Test Restore 26W Detector 2", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_26WDET2 = 26,

    [EnumMember]
    [Property(DisplayString = "Test Restore 26W Detector 3", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_26WDET3 = 27,

    [EnumMember]
    [Property(DisplayString = "Test Restore 26W Detector 4", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    TEST_RESTORE_26WDET4 = 28,

    /// <summary>
    /// Members 29 to 33 declare float and give neither Units nor FormatString, so their metadata
    /// carries no unit or format, unlike the double readings just above.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "HEAT_I", ValueType = typeof(float))]
    HEAT_I = 29,

    [EnumMember]
    [Property(DisplayString = "DGND", ValueType = typeof(float))]
    DGND = 30,

    [EnumMember]
    [Property(DisplayString = "AMBIENT_TEMPERATURE", ValueType = typeof(float))]
    AMBIENT_TEMPERATURE = 31,

    [EnumMember]
    [Property(DisplayString = "REFERENCE_TEMPERATURE", ValueType = typeof(float))]
    REFERENCE_TEMPERATURE = 32,

    [EnumMember]
    [Property(DisplayString = "HEAT_TEMPERATURE", ValueType = typeof(float))]
    HEAT_TEMPERATURE = 33,

    /// <summary>
    /// Members 34 to 41 pair an A0 and an A1 line for each of four channels, labelled with
    /// consecutive GPIO indices: channel c takes 2(c − 1) and 2(c − 1) + 1, so Ch1 has 0 and 1 and
    /// Ch4 has 6 and 7.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "A0_SEL_Ch1  (GPIO 0)", ValueType = typeof(IoState))]
    A0_SEL_Ch1 = 34,

    [EnumMember]
    [Property(DisplayString = "A1_SEL_Ch1 (GPIO 1)", ValueType = typeof(IoState))]
    A1_SEL_Ch1 = 35,

    [EnumMember]
    [Property(DisplayString = "A0_SEL_Ch2  (GPIO 2)", ValueType = typeof(IoState))]
    A0_SEL_Ch2 = 36,

    [EnumMember]
    [Property(DisplayString = "A1_SEL_Ch2 (GPIO 3)", ValueType = typeof(IoState))]
    A1_SEL_Ch2 = 37,

    [EnumMember]
    [Property(DisplayString = "A0_SEL_Ch3 (GPIO 4)", ValueType = typeof(IoState))]
    A0_SEL_Ch3 = 38,

    [EnumMember]
    [Property(DisplayString = "A1_SEL_Ch3 (GPIO 5)", ValueType = typeof(IoState))]
    A1_SEL_Ch3 = 39,

    [EnumMember]
    [Property(DisplayString = "A0_SEL_Ch4 (GPIO 6)", ValueType = typeof(IoState))]
    A0_SEL_Ch4 = 40,

    [EnumMember]
    [Property(DisplayString = "A1_SEL_Ch4 (GPIO 7)", ValueType = typeof(IoState))]
    A1_SEL_Ch4 = 41,

    /// <summary>
    /// This group labels GPIO 0 to 6, seven lines from 42 to 48, so it stops one short of a full
    /// run of eight.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "VP15_LOLOAD (GPIO 0)", ValueType = typeof(IoState))]
    VP15_LOLOAD = 42,

    [EnumMember]
    [Property(DisplayString = "VP15_HILOAD (GPIO 1)", ValueType = typeof(IoState))]
    VP15_HILOAD = 43,

    [EnumMember]
    [Property(DisplayString = "VN15_LOLOAD (GPIO 2)", ValueType = typeof(IoState))]
    VN15_LOLOAD = 44,

    [EnumMember]
    [Property(DisplayString = "VN15_HILOAD (GPIO 3)", ValueType = typeof(IoState))]
    VN15_HILOAD = 45,

    [EnumMember]
    [Property(DisplayString = "VP5_LOAD (GPIO 4)", ValueType = typeof(IoState))]
    VP5_LOAD = 46,

    [EnumMember]
    [Property(DisplayString = "SEL_CABLE_ID (GPIO 5)", ValueType = typeof(IoState))]
    SEL_CABLE_ID = 47,

    [EnumMember]
    [Property(DisplayString = "EXTRN_V_SEL (GPIO 6)", ValueType = typeof(IoState))]
    EXTRN_V_SEL = 48,

    /// <summary>
    /// Members 49 to 55 return to float values without units or format, the same shape as the 29 to
    /// 33 block.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Test_MPSU_P5V", ValueType = typeof(float))]
    Test_MPSU_P5V = 49,

    [EnumMember]
    [Property(DisplayString = "Test_MPSU_P15V", ValueType = typeof(float))]
    Test_MPSU_P15V = 50,

    [EnumMember]
    [Property(DisplayString = "Test_MPSU_N15V", ValueType = typeof(float))]
    Test_MPSU_N15V = 51,

    [EnumMember]
    [Property(DisplayString = "MICS_CABLE_ID", ValueType = typeof(float))]
    MICS_CABLE_ID = 52,

    [EnumMember]
    [Property(DisplayString = "EXTRLOUT", ValueType = typeof(float))]
    EXTRLOUT = 53,

    [EnumMember]
    [Property(DisplayString = "RET_RES_IP1_DET", ValueType = typeof(float))]
    RET_RES_IP1_DET = 54,

    [EnumMember]
    [Property(DisplayString = "RET_RES_IP2_DET", ValueType = typeof(float))]
    RET_RES_IP2_DET = 55,

    /// <summary>
    /// Members 56 to 61 label GPIO 0 to 5, a run of six.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET1 (GPIO 0", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET1 = 56,

    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET2 (GPIO 1)", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET2 = 57,

    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET3 (GPIO 2)", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET3 = 58,

    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET4 (GPIO 3)", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET4 = 59,

    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET5 (GPIO 4)", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET5 = 60,

    [EnumMember]
    [Property(DisplayString = "SEL_SER_TEST_DET6 (GPIO 5)", ValueType = typeof(IoState))]
    SEL_SER_TEST_DET6 = 61,

    [EnumMember]
    [Property(DisplayString = "TP (GPIO 1)", ValueType = typeof(IoState))]
    TP7 = 62,

    [EnumMember]
    [Property(DisplayString = "TP (GPIO 2)", ValueType = typeof(IoState))]
    TP8 = 63,

    /// <summary>
    /// Values jump from 63 to 69, so 64 to 68 name no member; casting one of those integers to this
    /// enum still compiles and yields a value that matches no member, which Enum.IsDefined reports
    /// as false.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "ED_POWER_RESET  (GPIO 0)", ValueType = typeof(IoState))]
    ED_POWER_RESET = 69,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_STROBE  (GPIO 1)", ValueType = typeof(IoState))]
    ED_POWER_STROBE = 70,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_LEVEL_SEL1  (GPIO 2)", ValueType = typeof(IoState))]
    ED_POWER_LEVEL_SEL1 = 71,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_LEVEL_SEL2  (GPIO 3)", ValueType = typeof(IoState))]
    ED_POWER_LEVEL_SEL2 = 72,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_CHANNEL_SEL1  (GPIO 4)", ValueType = typeof(IoState))]
    ED_POWER_CHANNEL_SEL1 = 73,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_CHANNEL_SEL2  (GPIO 5)", ValueType = typeof(IoState))]
    ED_POWER_CHANNEL_SEL2 = 74,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_STATUS1  (GPIO 6)", ValueType = typeof(IoState))]
    ED_POWER_STATUS1 = 75,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_STATUS2  (GPIO 7)", ValueType = typeof(IoState))]
    ED_POWER_STATUS2 = 76,

    /// <summary>
    /// Members 77 to 84 form another run labelled GPIO 0 to 7, so the group a line belongs to
    /// follows from its value range, not its name: ED_POWER_LEVEL_SEL3 (80) sits in this run, apart
    /// from SEL1 and SEL2 at 71 and 72.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "ENABLE_60HZ  (GPIO 0)", ValueType = typeof(IoState))]
    ENABLE_60HZ = 77,

    [EnumMember]
    [Property(DisplayString = "MICS_POWERSUPPLY_TST1  (GPIO 1)", ValueType = typeof(IoState))]
    MICS_POWERSUPPLY_TST1 = 78,

    [EnumMember]
    [Property(DisplayString = "MICS_POWERSUPPLY_TST2  (GPIO 2)", ValueType = typeof(IoState))]
    MICS_POWERSUPPLY_TST2 = 79,

    [EnumMember]
    [Property(DisplayString = "ED_POWER_LEVEL_SEL3  (GPIO 3)", ValueType = typeof(IoState))]
    ED_POWER_LEVEL_SEL3 = 80,

    [EnumMember]
    [Property(DisplayString = "CPLD_CS_NOT  (GPIO 4)", ValueType = typeof(IoState))]
    CPLD_CS_NOT = 81,

    [EnumMember]
    [Property(DisplayString = "CPLD_DATA_STROBE  (GPIO 5)", ValueType = typeof(IoState))]
    CPLD_DATA_STROBE = 82,

    [EnumMember]
    [Property(DisplayString = "CPLDDATE_RW  (GPIO 6)", ValueType = typeof(IoState))]
    CPLDDATE_RW = 83,

    [EnumMember]
    [Property(DisplayString = "CPLD_CMD  (GPIO 7)", ValueType = typeof(IoState))]
    CPLD_CMD = 84,

    /// <summary>
    /// CPLD_COMMA0 to 7 (85 to 92) and CPLD_COMMB0 to 7 (93 to 100) are two parallel runs of eight,
    /// each labelled GPIO 0 to 7; member n of a run has value base + n, for example CPLD_COMMA3 =
    /// 85 + 3 = 88 and CPLD_COMMB5 = 93 + 5 = 98.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA0 (GPIO 0)", ValueType = typeof(IoState))]
    CPLD_COMMA0 = 85,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA1 (GPIO 1)", ValueType = typeof(IoState))]
    CPLD_COMMA1 = 86,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA2 (GPIO 2)", ValueType = typeof(IoState))]
    CPLD_COMMA2 = 87,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA3 (GPIO 3)", ValueType = typeof(IoState))]
    CPLD_COMMA3 = 88,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA4 (GPIO 4)", ValueType = typeof(IoState))]
    CPLD_COMMA4 = 89,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA5 (GPIO 5)", ValueType = typeof(IoState))]
    CPLD_COMMA5 = 90,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA6 (GPIO 6)", ValueType = typeof(IoState))]
    CPLD_COMMA6 = 91,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMA7 (GPIO 7)", ValueType = typeof(IoState))]
    CPLD_COMMA7 = 92,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB0 (GPIO 0)", ValueType = typeof(IoState))]
    CPLD_COMMB0 = 93,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB1 (GPIO 1)", ValueType = typeof(IoState))]
    CPLD_COMMB1 = 94,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB2 (GPIO 2)", ValueType = typeof(IoState))]
    CPLD_COMMB2 = 95,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB3 (GPIO 3)", ValueType = typeof(IoState))]
    CPLD_COMMB3 = 96,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB4 (GPIO 4)", ValueType = typeof(IoState))]
    CPLD_COMMB4 = 97,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB5 (GPIO 5)", ValueType = typeof(IoState))]
    CPLD_COMMB5 = 98,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB6 (GPIO 6)", ValueType = typeof(IoState))]
    CPLD_COMMB6 = 99,

    [EnumMember]
    [Property(DisplayString = "CPLD_COMMB7 (GPIO 7)", ValueType = typeof(IoState))]
    CPLD_COMMB7 = 100,

    /// <summary>
    /// Members 101 to 108 alternate LHI and LLOW selectors: for index k from 1 to 4, LHI is 99 + 2k
    /// and LLOW is 100 + 2k, so k = 3 gives 105 and 106, labelled GPIO 4 and 5.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LHI_SEL_1 (GPIO 0)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LHI_SEL_1 = 101,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LLOW_SEL_1 (GPIO 1)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LLOW_SEL_1 = 102,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LHI_SEL_2 (GPIO 2)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LHI_SEL_2 = 103,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LLOW_SEL_2 (GPIO 3)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LLOW_SEL_2 = 104,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LHI_SEL_3 (GPIO 4)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LHI_SEL_3 = 105,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LLOW_SEL_3 (GPIO 5)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LLOW_SEL_3 = 106,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LHI_SEL_4 (GPIO 6)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LHI_SEL_4 = 107,

    [EnumMember]
    [Property(DisplayString = "TEST_MEZDIO_LLOW_SEL_4 (GPIO 7)", ValueType = typeof(IoState))]
    TEST_MEZDIO_LLOW_SEL_4 = 108,

    /// <summary>
    /// Members 109 to 116 are four input lines on GPIO 0 to 3 followed by four value lines on GPIO
    /// 4 to 7; the analog values that follow, 117 to 120, are separate double keys, not these
    /// IoState lines.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "MEZ_LOGIC_TEST_IN1 (GPIO 0)", ValueType = typeof(IoState))]
    MEZ_LOGIC_TEST_IN1 = 109,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOGIC_TEST_IN2 (GPIO 1)", ValueType = typeof(IoState))]
    MEZ_LOGIC_TEST_IN2 = 110,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOGIC_TEST_IN3 (GPIO 2)", ValueType = typeof(IoState))]
    MEZ_LOGIC_TEST_IN3 = 111,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOGIC_TEST_IN4 (GPIO 3)", ValueType = typeof(IoState))]
    MEZ_LOGIC_TEST_IN4 = 112,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOG_VAL1 (GPIO 4)", ValueType = typeof(IoState))]
    MEZ_LOG_VAL1 = 113,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOG_VAL2 (GPIO 5)", ValueType = typeof(IoState))]
    MEZ_LOG_VAL2 = 114,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOG_VAL3 (GPIO 6)", ValueType = typeof(IoState))]
    MEZ_LOG_VAL3 = 115,

    [EnumMember]
    [Property(DisplayString = "MEZ_LOG_VAL4 (GPIO 7)", ValueType = typeof(IoState))]
    MEZ_LOG_VAL4 = 116,

    [EnumMember]
    [Property(DisplayString = "Mezzanine Logic ADC Value 1", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MEZ_LOG_ADC_VAL1 = 117,

    [EnumMember]
    [Property(DisplayString = "Mezzanine Logic ADC Value 2", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MEZ_LOG_ADC_VAL2 = 118,

    [EnumMember]
    [Property(DisplayString = "Mezzanine Logic ADC Value 3", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MEZ_LOG_ADC_VAL3 = 119,

    [EnumMember]
    [Property(DisplayString = "Mezzanine Logic ADC Value 4", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MEZ_LOG_ADC_VAL4 = 120,

    /// <summary>
    /// As with every double member in this enum, Units is "V", so the unit string alone does not
    /// distinguish one double reading from another; the member and its display label do.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Power Brick V", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    PBRICK_V = 121,

    [EnumMember]
    [Property(DisplayString = "Power Brick I", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    PBRICK_I = 122,

    /// <summary>
    /// MZAVDDD0 and MZAVDDD1 have display labels that do not contain the member name, so a lookup
    /// by label and a lookup by member name use different text for the same key.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Revision value 1", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MZAVDDD0 = 123,

    [EnumMember]
    [Property(DisplayString = "Revision value 2", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    MZAVDDD1 = 124,

    /// <summary>
    /// OFFSET and SIGNAL at 125 and 126 close the double block that began at 117; the next member
    /// switches back to IoState.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Offset", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    OFFSET = 125,

    [EnumMember]
    [Property(DisplayString = "Signal", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    SIGNAL = 126,

    /// <summary>
    /// Members 127 to 134 are another GPIO 0 to 7 run: four SIGNAL_PASS_SHORT_TIE lines on 0 to 3
    /// and test points TP1 to TP4 on 4 to 7.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "SIGNAL_PASS_SHORT_TIE1 (GPIO 0)", ValueType = typeof(IoState))]
    SIGNAL_PASS_SHORT_TIE1 = 127,

    [EnumMember]
    [Property(DisplayString = "SIGNAL_PASS_SHORT_TIE2 (GPIO 1)", ValueType = typeof(IoState))]
    SIGNAL_PASS_SHORT_TIE2 = 128,

    [EnumMember]
    [Property(DisplayString = "SIGNAL_PASS_SHORT_TIE3 (GPIO 2)", ValueType = typeof(IoState))]
    SIGNAL_PASS_SHORT_TIE3 = 129,

    [EnumMember]
    [Property(DisplayString = "SIGNAL_PASS_SHORT_TIE4 (GPIO 3)", ValueType = typeof(IoState))]
    SIGNAL_PASS_SHORT_TIE4 = 130,

    [EnumMember]
    [Property(DisplayString = "TP1 (GPIO 4)", ValueType = typeof(IoState))]
    TP1 = 131,

    [EnumMember]
    [Property(DisplayString = "TP2 (GPIO 5)", ValueType = typeof(IoState))]
    TP2 = 132,

    [EnumMember]
    [Property(DisplayString = "TP3 (GPIO 6)", ValueType = typeof(IoState))]
    TP3 = 133,

    [EnumMember]
    [Property(DisplayString = "TP4 (GPIO 7)", ValueType = typeof(IoState))]
    TP4 = 134,

    /// <summary>
    /// Members 135 to 142 form the last run labelled GPIO 0 to 7, closing with VREF_HEATER_EN on
    /// GPIO 7.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "DTYPE_SEL_TIE1 (GPIO 0)", ValueType = typeof(IoState))]
    DTYPE_SEL_TIE1 = 135,

    [EnumMember]
    [Property(DisplayString = "DTYPE_SEL_TIE2 (GPIO 1)", ValueType = typeof(IoState))]
    DTYPE_SEL_TIE2 = 136,

    [EnumMember]
    [Property(DisplayString = "DTYPE_SEL_TIE3 (GPIO 2)", ValueType = typeof(IoState))]
    DTYPE_SEL_TIE3 = 137,

    [EnumMember]
    [Property(DisplayString = "DTYPE_SEL_TIE4 (GPIO 3)", ValueType = typeof(IoState))]
    DTYPE_SEL_TIE4 = 138,

    [EnumMember]
    [Property(DisplayString = "REF_SEL_TIE1 (GPIO 4)", ValueType = typeof(IoState))]
    REF_SEL_TIE1 = 139,

    [EnumMember]
    [Property(DisplayString = "TP5 (GPIO 5)", ValueType = typeof(IoState))]
    TP5 = 140,

    [EnumMember]
    [Property(DisplayString = "TP6 (GPIO 6)", ValueType = typeof(IoState))]
    TP6 = 141,
    
    [EnumMember]
    [Property(DisplayString = "VREF_HEATER_EN  (GPIO 7)", ValueType = typeof(IoState))]
    VREF_HEATER_EN = 142,

    /// <summary>
    /// From 143 to 147 the IoState labels carry no GPIO index, so nothing in the metadata places
    /// these lines within a run.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "CPLD_SIGNAL_POL_TIE1", ValueType = typeof(IoState))]
    CPLD_SIGNAL_POL_TIE1 = 143,

    [EnumMember]
    [Property(DisplayString = "CPLD_SIGNAL_POL_TIE2", ValueType = typeof(IoState))]
    CPLD_SIGNAL_POL_TIE2 = 144,

    [EnumMember]
    [Property(DisplayString = "CPLD_SIGNAL_POL_TIE3", ValueType = typeof(IoState))]
    CPLD_SIGNAL_POL_TIE3 = 145,

    [EnumMember]
    [Property(DisplayString = "CPLD_SIGNAL_POL_TIE4", ValueType = typeof(IoState))]
    CPLD_SIGNAL_POL_TIE4 = 146,

    [EnumMember]
    [Property(DisplayString = "ENABLE_20KHz", ValueType = typeof(IoState))]
    ENABLE_20KHz = 147,

    /// <summary>
    /// Values jump from 147 to 152, so 148 to 151 name no member; the load voltage and current that
    /// start here are double keys.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Load Voltage", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    LD_V = 152,

    [EnumMember]
    [Property(DisplayString = "Load Current", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    LD_I = 153,

    /// <summary>
    /// RET24_D9_4 down to RET24_D9_1 run from 154 to 157 in descending detector order, so detector
    /// n has value 158 − n: detector 4 is 154 and detector 1 is 157.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Return 24V Detector 4", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    RET24_D9_4 = 154,

    [EnumMember]
    [Property(DisplayString = "Return 24V Detector 3", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    RET24_D9_3 = 155,

    [EnumMember]
    [Property(DisplayString = "Return 24V Detector 2", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    RET24_D9_2 = 156,

    [EnumMember]
    [Property(DisplayString = "Return 24V Detector 1", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    RET24_D9_1 = 157,

    /// <summary>
    /// RET24DET_D26_8 = 158 is the highest value and the last member; with no trailing comma, a
    /// member added after it needs one inserted here, and an explicit value above 158 keeps every
    /// existing number unchanged.
    /// </summary>
    [EnumMember]
    [Property(DisplayString = "Return 24V Detector 26", Units = "V", FormatString = "0.000", ValueType = typeof(double))]
    RET24DET_D26_8 = 158
  }
}
