namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Framework.Components.PLTM
{
    /// <summary>
    /// Parameter list packet.
    /// </summary>
    public class ParameterListPacket
    {
        /// <summary>
        /// Backing field for ParameterList property.
        /// </summary>
        private ParameterList parameterList;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListPacket"/> class.
        /// </summary>
        /// <param name="functionalComponentId">
        /// The functional component id.
        /// </param>
        public ParameterListPacket(FunctionalComponentId functionalComponentId)
        {
            this.FunctionalComponentId = functionalComponentId;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListPacket"/> class.
        /// </summary>
        /// <param name="functionalComponentId">
        /// The functional component id.
        /// </param>
        /// <param name="parameterList">
        /// The parameter list.
        /// </param>
        public ParameterListPacket(FunctionalComponentId functionalComponentId, ParameterList parameterList)
            : this(functionalComponentId)
        {
            // The caller's list object is kept rather than copied, and freezing it means the
            // caller can no longer add to it either.
            this.parameterList = parameterList;
            this.parameterList.Freeze();
        }

        /// <summary>
        /// Gets Count.
        /// </summary>
        public int Count
        {
            get
            {
                // A packet made with only a component id has no list, and it reports zero
                // parameters.
                if (this.parameterList == null)
                {
                    return 0;
                }

                return this.parameterList.Count;
            }
        }

        /// <summary>
        /// Gets the functional component id.
        /// </summary>
        public FunctionalComponentId FunctionalComponentId { get; }

        /// <summary>
        /// Gets the list of parameters.
        /// </summary>
        public ParameterList ParameterList
        {
            get
            {
                return this.parameterList;
            }
        }
    }
}
