namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector.Hyperion
{
    //! @brief Hyperion module POST code.
    public enum PostCode
    {
        /// <summary>POST success.</summary>
        Success = 0,

        /// <summary>POST failure internal I2C power.</summary>
        InternalI2CPower,

        /// <summary>POST failure internal I2C analogue.</summary>
        InternalI2CAnalogue,

        /// <summary>POST failure ADC power general diagnostics.</summary>
        ADCPowerGeneralDiagnostics = 0x11,

        /// <summary>POST failure ADC analogue general diagnostics.</summary>
        ADCAnalogueGeneralDiagnostics = 0x12,

        /// <summary>POST failure DAC analogue back ring 1 SDD bias.</summary>
        DACAnalogueBackRing1SddBias = 0x21,

        /// <summary>POST failure DAC analogue RingN SDD substrate bias.</summary>
        DACAnalogueRingNSddSubstrateBias,

        /// <summary>POST failure DAC analogue ED1 ED2 offsets.</summary>
        DACAnalogueEd1Ed2Offsets,

        /// <summary>POST failure DAC collision detect calibration.</summary>
        DACCollisionDetectCalibration,

        /// <summary>POST failure DAC analogue back voltage.</summary>
        DACAnalogueBackVoltage = 0x31,

        /// <summary>POST failure DAC analogue ring 1 SDD voltage.</summary>
        DACAnalogueRing1SddVoltage,

        /// <summary>POST failure DAC analogue ringN SDD voltage.</summary>
        DACAnalogueRingNVoltage,

        /// <summary>POST failure DAC analogue substrate voltage.</summary>
        DACAnalogueSubstrateVoltage,

        /// <summary>POST failure DAC analogue ED1 voltage.</summary>
        DACAnalogueEd1Voltage,

        /// <summary>POST failure DAC analogue ED2 voltage.</summary>
        DACAnalogueEd2Voltage,

        /// <summary>POST failure ADC analoguegue ringN voltage.</summary>
        AnalogueRingNVoltage = 0x40,

        /// <summary>POST failure ADC analogue ring 1 voltage.</summary>
        AnalogueRing1Voltage,

        /// <summary>POST failure ADC analogue back voltage.</summary>
        AnalogueBackVoltage,

        /// <summary>POST failure ADC analogue P5 voltage.</summary>
        AnalogueP5Voltage,

        /// <summary>POST failure ADC analogue P3V3 voltage.</summary>
        AnalogueP3V3Voltage,

        /// <summary>POST failure ADC analogue substrate voltage.</summary>
        AnalogueSubstrateVoltage,

        /// <summary>POST failure ADC analogue temperature.</summary>
        AnalogueTemp,

        /// <summary>POST failure ADC peltier power voltage.</summary>
        PeltierPowerVoltage = 0x50,

        /// <summary>POST failure ADC peltier current.</summary>
        PeltierCurrent = 0x54,

        /// <summary>POST failure power ambient temperature.</summary>
        PowerAmbientTemperature = 0x60,

        /// <summary>POST failure power N6VA voltage.</summary>
        PowerN6VAVoltage = 0x61,

        /// <summary>POST failure power P6VA voltage.</summary>
        PowerP6VAVoltage = 0x62,

        /// <summary>POST failure power N10VA voltage.</summary>
        PowerN10VAVoltage = 0x63,

        /// <summary>POST failure power N200V voltage.</summary>
        PowerN200Voltage = 0x64,

        /// <summary>POST failure hardware revision.</summary>
        PostFailureHwRev = 0x70,
    }
}
