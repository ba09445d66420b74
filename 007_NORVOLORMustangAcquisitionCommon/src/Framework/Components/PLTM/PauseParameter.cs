namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    using System.Globalization;

    /// <summary>
    /// Pause Parameter.
    /// </summary>
    public sealed class PauseParameter : ParameterListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PauseParameter"/> class.
        /// </summary>
        public PauseParameter()
            : base(ParameterId_Common.Pause)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PauseParameter"/> class.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        public PauseParameter(uint value)
            : base(ParameterId_Common.Pause, ParameterListItem.GetDataValue(value))
        {
        }

        /// <summary>
        /// The create.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="ParameterListItem"/>.
        /// </returns>
        public static ParameterListItem Create(uint value)
        {
            // The signature matches Func<uint, ParameterListItem>, so this factory can be an entry
            // in a parameter map.
            return new PauseParameter(value);
        }

        /// <summary>
        /// The to string override.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Pause ({0})", this.ToStringSimple());
        }
    }
}
