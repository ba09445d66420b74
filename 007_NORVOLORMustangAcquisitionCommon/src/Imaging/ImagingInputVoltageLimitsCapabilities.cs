/*
 * Validates a proposed change to black and white imaging input voltages against configured limits.
 * CheckState checks both voltages against one inclusive voltage range and checks their absolute
 * difference against a span range. It then asks PropertyChangeHelper whether each voltage may
 * change in the current acquisition state. Every finding is collected into one ValidationResults.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Imaging
{
  using System;
  using System.Globalization;
  using System.Runtime.Serialization;
  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Acquisition;
  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
  using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Types.Enums;
  using Microsoft.Practices.EnterpriseLibrary.Validation;
  using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

  [DataContract(
    Name = "ImagingInputVoltageLimitsCapabilities",
    Namespace = "http://schemas.example/saturn/common/imaging")]
  public class ImagingInputVoltageLimitsCapabilities : StateValidator, ICapability
  {
    [DataMember(Name = "NORVOLORWriteAccess")]
    private NORVOLOREnum<WriteAccess> norvolorWriteAccess;

    public ImagingInputVoltageLimitsCapabilities(
      CapabilityRange<double> voltageCapabilities,
      CapabilityRange<double> spanCapabilities,
      WriteAccess writeAccess)
    {
      this.VoltageCapabilities = voltageCapabilities;
      this.SpanCapabilities = spanCapabilities;
      // Write access is held in a NORVOLOREnum wrapper field, and that wrapper is the serialized
      // member, not the enum itself.
      this.WriteAccess = (WriteAccess)new NORVOLOREnum<WriteAccess>(writeAccess);
    }

    /// <summary>
    /// This property has no backing value of its own: getting or setting it reads or writes the
    /// wrapper's Value.
    /// </summary>
    public WriteAccess WriteAccess
    {
      get { return this.norvolorWriteAccess.Value; }
      private set { this.norvolorWriteAccess.Value = value; }
    }

    [DataMember]
    public CapabilityRange<double> SpanCapabilities { get; set; }

    [DataMember]
    public CapabilityRange<double> VoltageCapabilities { get; set; }

    /// <summary>
    /// Throws before any validation if either range is unset, if either argument is null, or if
    /// either is not an ImagingInputVoltages. Past those checks, problems are returned as findings
    /// rather than thrown.
    /// </summary>
    internal override ValidationResults CheckState(
      object currentSettings,
      object newSettings,
      AcquisitionStates acquisitionState)
    {
      if (this.SpanCapabilities == null || this.VoltageCapabilities == null)
      {
        throw new InvalidOperationException(
          "Must initialize capabilities object before calling CheckState.");
      }

      if (currentSettings == null)
      {
        throw new ArgumentNullException("currentSettings", "currentSettings must be providewd");
      }

      if (newSettings == null)
      {
        throw new ArgumentNullException("newSettings", "newSettings must be provided");
      }

      ImagingInputVoltages currentVoltages = currentSettings as ImagingInputVoltages;
      ImagingInputVoltages newVoltages = newSettings as ImagingInputVoltages;

      if (null == currentVoltages)
      {
        throw new ArgumentException("currentSettings must be of type InputVoltages", "currentSettings");
      }
      else if (null == newVoltages)
      {
        throw new ArgumentException("newSettings must be of type InputVoltages", "newSettings");
      }

      // Both voltages share the VoltageCapabilities range and are checked on newSettings through
      // one AND validator.
      ValidationResults stateResults =
        new AndCompositeValidator(
          new PropertyValueValidator<ImagingInputVoltages>("Black", GetRangeValidator(this.VoltageCapabilities, "black voltage")),
          new PropertyValueValidator<ImagingInputVoltages>("White", GetRangeValidator(this.VoltageCapabilities, "white voltage"))).
          Validate(newSettings);
      // Span depends on both values, so it is checked separately and its findings are appended to
      // the same results.
      stateResults.AddAllResults(ValidateSpan(newVoltages));

      // Check dynamic validations
      PropertyChangeHelper.CheckCanChangeNow(this, "black voltage", acquisitionState, currentVoltages, newVoltages, this.VoltageCapabilities, stateResults);
      // The shared results object and currentVoltages are passed in, so the change checks can
      // compare old and new values and add to the range and span findings.
      PropertyChangeHelper.CheckCanChangeNow(this, "white voltage", acquisitionState, currentVoltages, newVoltages, this.VoltageCapabilities, stateResults);

      return stateResults;
    }

    /// <summary>
    /// Builds an inclusive check, so Min and Max themselves pass. Only the name goes through
    /// string.Format, so the literal {0} reaches the validator's message template intact. For
    /// example, "span" gives "Invalid span: {0}.  " followed by the range text.
    /// </summary>
    private static Validator<double> GetRangeValidator(CapabilityRange<double> range, string name)
    {
      return new RangeValidator<double>(
        range.Min,
        RangeBoundaryType.Inclusive,
        range.Max,
        RangeBoundaryType.Inclusive,
        string.Format(CultureInfo.InvariantCulture, "Invalid {0}: ", name) + "{0}.  " + range.ToValidRangeString());
    }

    private ValidationResults ValidateSpan(ImagingInputVoltages newSettings)
    {
      // Abs makes the order of Black and White irrelevant: Black 0.7 with White 0.2 gives a span
      // of 0.5, and so does Black 0.2 with White 0.7.
      double span = Math.Abs(newSettings.Black - newSettings.White);
      Validator<double> spanValidator = GetRangeValidator(this.SpanCapabilities, "span");
      ValidationResults validationResults = new ValidationResults();
      spanValidator.Validate(span, validationResults);

      return validationResults;
    }
  }
}
