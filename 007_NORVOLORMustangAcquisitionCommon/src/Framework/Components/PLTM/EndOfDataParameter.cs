namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System.Globalization;

    /// <summary>
    /// End of parameter data.
    /// </summary>
    public sealed class EndOfDataParameter : ParameterListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EndOfDataParameter"/> class.
        /// </summary>
        public EndOfDataParameter()
            : base(ParameterId_Common.EndOfData)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndOfDataParameter"/> class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public EndOfDataParameter(uint value)
            : base(ParameterId_Common.EndOfData, ParameterListItem.GetDataValue(value))
        {
        }

        /// <summary>
        /// The to string override.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            // The data part is formatted by ToStringSimple, and InvariantCulture keeps the text
            // the same whatever the machine locale.
            return string.Format(CultureInfo.InvariantCulture, "End of data ({0})", this.ToStringSimple());
        }
    }
}
