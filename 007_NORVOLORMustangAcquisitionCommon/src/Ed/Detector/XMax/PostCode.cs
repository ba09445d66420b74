/*
 * Lists XMax detector power-on self-test result codes stored in a single byte. Members are
 * consecutive values from Success = 0 to FrontBoardDAC3Problem = 31, and each value is one code,
 * not a combination of flags.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.XMax
    {
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification="Not a flags enum")]
    public enum PostCode:byte
        {
        /// <summary>
        /// Success is 0, so default(PostCode) and a zeroed byte both read as Success.
        /// </summary>
        Success,
        IncompatibleBackBoard,
        InternalI2CProblem,
        BackBoardDAC1Problem,
        BackBoardDAC2Problem,
        BackBoardADC1Problem,
        BackBoardADC2Problem,
        BackBoardP2V5OutOfLimits,
        BackBoardP5V5OutOfLimits,
        BackBoardUnregulatedP24VOutOfLimits,
        BackBoardUnregulatedN24VOutOfLimits,
        BackBoardMotorP24VOutOfLimits,
        BackBoardMotorP11VOutOfLimits,
        BackBoardMotorP5VOutOfLimits,
        BackBoardMotorP2V5OutOfLimits,
        BackBoardTemperatureOutOfLimits,
        /// <summary>
        /// IncompatibleFrontBoard is 16, because values follow declaration order; inserting a
        /// member here would shift every later code.
        /// </summary>
        IncompatibleFrontBoard,
        BackBoardP24VOutOfLimits,
        BackBoardN24VOutOfLimits,
        BackBoardP5VOutOfLimits,
        BackBoardP5VAOutOfLimits,
        BackBoardN5VOutOfLimits,
        FrontBoardDAC1Problem,
        FrontBoardDAC2Problem,
        FrontBoardADC1Problem,
        FrontBoardADC2Problem,
        FrontBoardP2V5OutOfLimits,
        FrontBoardTemperatureOutOfLimits,
        DetectorTemperatureOutOfLimits,
        FrontBoardNotConnected,
        CableNotIdentified,
        FrontBoardDAC3Problem
        }
    }
