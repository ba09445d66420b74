using System;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Runtime.Serialization;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl.Shapes;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Scan Point object - contains the x,y coordinates.
    /// </summary>
    [DataContract(Name = "ScanObject", Namespace = "http://vendor.example/beamcontrol")]
    [KnownType(typeof(ScanShapeBase))]
    public class ScanObject : IScanObject
    {
        /// <summary>
        /// Holds an object with name, value pairs
        /// </summary>
        /// <value>The rock pot properties.</value>
        [DataMember]
        public PropertyObjectCollection Properties { get; protected set; } = new PropertyObjectCollection();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanObject"/> class.
        /// Private parameterless constructor, for making reference type POCO instances empty (instead of null). Do not use in code.
        /// </summary>
        protected ScanObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanObject" /> class.
        /// </summary>
        /// <param name="Shape">The shape.</param>
        public ScanObject(IScanShapeBase Shape)
        {
            // Identifier stays null here, and ToString shows a null identifier as "-".
            this.Shape = Shape;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanObject" /> class.
        /// </summary>
        /// <param name="identifier">optional identifier</param>
        /// <param name="shape">shape</param>
        public ScanObject(int identifier, IScanShapeBase shape)
        {
            Identifier = identifier;
            Shape = shape;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanObject" /> class.
        /// </summary>
        /// <param name="Shape">The shape.</param>
        /// <param name="properties">The object properties.</param>
        public ScanObject(IScanShapeBase Shape, PropertyObjectCollection properties)
        {
            this.Shape = Shape;
            // The passed collection replaces the default empty one; passing null leaves Properties
            // null.
            Properties = properties;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScanObject" /> class.
        /// </summary>
        /// <param name="identifier">optional identifier</param>
        /// <param name="shape">shape</param>
        /// <param name="properties">The object properties.</param>
        public ScanObject(int identifier, IScanShapeBase shape, PropertyObjectCollection properties)
        {
            Identifier = identifier;
            Shape = shape;
            Properties = properties;
        }
        #endregion

        #region DATA MEMBERS
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The shape.</value>
        [DataMember]
        public int? Identifier { get; protected set; }

        /// <summary>
        /// Gets the shape.
        /// </summary>
        /// <value>The shape.</value>
        [DataMember]
        public IScanShapeBase Shape { get; protected set; }
        #endregion

        /// <summary>
        /// Strings representation of the object.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)", Justification = "Needs invariant")]
        public override string ToString()
        {
            // A single Format does the substitution with the invariant culture.
            return string.Format(
    CultureInfo.InvariantCulture,
    "Id: {0}; Shape: {1}; Properties: {2}",
    Identifier.HasValue ? Identifier.ToString() : "-", Shape, Properties);
        }
    }
}
