namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Hyperion
{
    //! @brief Shutdown reasons flags.
    [System.Flags]
    public enum ShutdownFlags
    {
        /// <summary>No Flags set.</summary>
        None,
        /// <summary>DAC output for the Peltier was lower than expected.</summary>
        FailureDACPeltierVoltage = 1 << 0,
        /// <summary>DAC output for the SDD back voltage was lower than expected.</summary>
        FailureDACAnalogueBackVoltage = 1 << 1,
        /// <summary>DAC output for the SDD ring 1 voltage was lower than expected.</summary>
        FailureDACAnalogueRing1SddVoltage = 1 << 2,
        /// <summary>DAC output for the SDD ring N voltage was lower than expected.</summary>
        FailureDACAnalogueRingNVoltage = 1 << 3,
        /// <summary>DAC output for the SDD substrate voltage was lower than expected.</summary>
        FailureDACAnalogueSubstrateVoltage = 1 << 4,
        /// <summary>DAC output for the ED1 detector voltage was lower than expected.</summary>
        FailureDACAnalogueEd1Voltage = 1 << 5,
        /// <summary>DAC output for the ED2 detector voltage was lower than expected.</summary>
        FailureDACAnalogueEd2Voltage = 1 << 6,
        /// <summary>Measured SDD ring N voltage was out of range.</summary>
        FailureAnalogueRingNVoltage = 1 << 7,
        /// <summary>Measured SDD ring 1 voltage was out of range.</summary>
        FailureAnalogueRing1Voltage = 1 << 8,
        /// <summary>Measured SDD back voltage was out of range.</summary>
        FailureAnalogueBackVoltage = 1 << 9,
        /// <summary>Measured SDD P5 voltage was out of range.</summary>
        FailureAnalogueP5Voltage = 1 << 10,
        /// <summary>Measured SDD P3V3 voltage was out of range.</summary>
        FailureAnalogueP3V3Voltage = 1 << 11,
        /// <summary>Measured SDD substrate voltage was out of range.</summary>
        FailureAnalogueSubstrateVoltage = 1 << 12,
        /// <summary>Measured SDD temperature was out of range.</summary>
        FailureAnalogueTemp = 1 << 13,
        /// <summary>Measured power board temperature was out of range.</summary>
        FailurePowerAmbientTemperature = 1 << 14,
        /// <summary>Measured power board N6VA voltage was out of range.</summary>
        FailurePowerN6VAVoltage = 1 << 15,
        /// <summary>Measured power board P6VA voltage was out of range.</summary>
        FailurePowerP6VAVoltage = 1 << 16,
        /// <summary>Measured power board N10VA voltage was out of range.</summary>
        FailurePowerN10VAVoltage = 1 << 17,
        /// <summary>Measured power board N200V voltage was out of range.</summary>
        FailurePowerN200Voltage = 1 << 18,
        /// <summary>Failure supplying 2V5 to the detector.</summary>
        Failure2V5InputToDetector = 1 << 19,
        /// <summary>Failure supplying V5 logic supply.</summary>
        FailureV5LogicSupply = 1 << 20,
        /// <summary>Failure to cool the detector.</summary>
        FailureToCool = 1 << 21,
        /// <summary>Failure reading power board ADC.</summary>
        FailureReadingPowerBoardADC = 1 << 22,
        /// <summary>Failure reading analogue board ADC.</summary>
        FailureReadingAnalogueBoardADC = 1 << 23,
        /// <summary>Failure reading pressure sensor.</summary>
        FailurePressureSensor = 1 << 24,
        /// <summary>Failure reading sensor temperature.</summary>
        FailureSensorTemperature = 1 << 25,
        /// <summary>Test flag.</summary>
        FailureTestFlag = 1 << 30
    }
}
