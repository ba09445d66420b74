namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList
{
    using System;

    /// <summary>
    /// An item of a parameter list: the parameter-list transfer item (identifier, data and CRC in
    /// one word), seen as an <see cref="IParameterListItem"/>.
    /// </summary>
    public class ParameterListItem : Framework.Components.PLTM.ParameterListItem, IParameterListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// </summary>
        public ParameterListItem(Enum identifier, ushort data)
            : base(identifier, data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class with data 0.
        /// </summary>
        public ParameterListItem(Enum identifier)
            : base(identifier)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class.
        /// </summary>
        public ParameterListItem(byte identifier, ushort data)
            : base(identifier, data)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class with data 0.
        /// </summary>
        public ParameterListItem(byte identifier)
            : base(identifier)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListItem"/> class from its word.
        /// </summary>
        public ParameterListItem(uint value)
            : base(value)
        {
        }
    }
}
