namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System.Globalization;

    /// <summary>
    /// Reserved parameter.
    /// </summary>
    public sealed class ReservedParameter : ParameterListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReservedParameter"/> class.
        /// </summary>
        public ReservedParameter()
            : base(ParameterId_Common.Bookmark)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReservedParameter"/> class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public ReservedParameter(uint value)
            : base(ParameterId_Common.Bookmark, ParameterListItem.GetDataValue(value))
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
            return string.Format(CultureInfo.InvariantCulture, "Reserved ({1})", this.Data, this.ToStringSimple());
        }
    }
}
