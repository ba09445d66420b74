namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System.Globalization;

    /// <summary>
    /// Target functional component parameter.
    /// </summary>
    public sealed class TargetFunctionalComponentParameter : ParameterListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TargetFunctionalComponentParameter"/> class.
        /// </summary>
        /// <param name="id">
        /// The ID.
        /// </param>
        public TargetFunctionalComponentParameter(FunctionalComponentId id)
            : base(ParameterId_Common.FunctionalComponentId, (ushort)id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetFunctionalComponentParameter"/> class. 
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public TargetFunctionalComponentParameter(uint value)
            : base(ParameterId_Common.FunctionalComponentId, ParameterListItem.GetDataValue(value))
        {
        }

        /// <summary>
        /// Gets the component id.
        /// </summary>
        public FunctionalComponentId ComponentId
        {
            get
            {
                // The 16-bit data is cast straight to the enum. Values with no name survive as
                // unnamed numbers.
                return (FunctionalComponentId)this.Data;
            }
        }

        /// <summary>
        /// The to string override.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "Target Functional Component: {0}, ({1})",
                this.ComponentId,
                this.ToStringSimple());
        }
    }
}
