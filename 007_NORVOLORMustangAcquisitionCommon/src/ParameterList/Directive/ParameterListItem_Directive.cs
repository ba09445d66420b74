/*
 * Directive items for a parameter list. Each sealed class fixes one directive identifier and
 * passes its data to the ParameterListItem base in one of three ways: unset, from a raw 32-bit
 * word through GetDataValue, or, for the target component, from a byte. ParameterSerializer
 * creates these items while reading. The target-component item is the one that switches the
 * serializer to a component's identifier map for the words that follow.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Directive
{
    public sealed class ParameterListItem_Directive_EndOfData : ParameterListItem
    {
        public ParameterListItem_Directive_EndOfData() :
            base(ParameterId_Directive.EndOfData)
        {
        }

        public ParameterListItem_Directive_EndOfData(uint value) :
            base(ParameterId_Directive.EndOfData, GetDataValue(value))
        {
        }

        public override string ToString()
        {
            return "Directive: end of data (" + ToStringSimple() + ")";
        }
    }

    public sealed class ParameterListItem_Directive_Pause : ParameterListItem
    {
        public ParameterListItem_Directive_Pause() : base(ParameterId_Directive.Pause)
        {
        }

        public ParameterListItem_Directive_Pause(uint value) : base(ParameterId_Directive.Pause, GetDataValue(value))
        {
        }

        public static ParameterListItem Create(uint value)
        {
            return new ParameterListItem_Directive_Pause(value);
        }

        public override string ToString()
        {
            return "Directive: pause (" + ToStringSimple() + ")";
        }
    }

    public sealed class ParameterListItem_Directive_Reserved : ParameterListItem
    {
        /// <summary>
        /// Both constructors use the Bookmark identifier. ParameterSerializer sends Bookmark and
        /// every other reserved directive identifier, such as Jump or Call, to the uint
        /// constructor.
        /// </summary>
        public ParameterListItem_Directive_Reserved() : base(ParameterId_Directive.Bookmark)
        {
        }

        public ParameterListItem_Directive_Reserved(uint value) :
            base(ParameterId_Directive.Bookmark, GetDataValue(value))
        {
        }

        public override string ToString()
        {
            return $"Directive: reserved ({Data}, {ToStringSimple()})";
        }
    }

    public sealed class ParameterListItem_Directive_TargetComponent : ParameterListItem
    {
        public ParameterListItem_Directive_TargetComponent(uint value) :
            base(ParameterId_Directive.FunctionalComponentId, GetDataValue(value))
        {
        }

        /// <summary>
        /// For an integer constant such as 3, C# prefers this byte overload over the uint one, so a
        /// raw header word must be typed uint to reach the constructor above.
        /// </summary>
        public ParameterListItem_Directive_TargetComponent(byte targetComponentId) :
            base(ParameterId_Directive.FunctionalComponentId)
        {
            this.SetDataValue(targetComponentId); 
        }

        /// <summary>
        /// The cast keeps only the low 8 bits of Value. ParameterSerializer matches this byte
        /// against the component ids of the registered maps.
        /// </summary>
        public byte TargetComponentId => (byte)Value;

        public override string ToString()
        {
            return $"Directive: set target component: {Data} ({ToStringSimple()})";
        }
    }
}
