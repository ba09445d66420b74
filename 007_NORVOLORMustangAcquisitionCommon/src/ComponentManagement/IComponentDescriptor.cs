namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using System;

	/// <summary>
	/// Describes a component during a discovery service method call.
	/// </summary>
	[DataContract(Name = "ComponentType", Namespace = "http://schemas.vendor.example/saturn/common/componentmanagement")]
    [JsonConverter(typeof (Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ComponentType
	{
        /// <summary>
        /// For WCF the members go over the wire as explicit numeric strings. The JSON converter
        /// still writes the names, so each contract fixes a different form.
        /// </summary>
        [EnumMember(Value = "0")]
        Unknown = 0,
        /// <summary>
        /// Each EnumMember string must stay equal to the implicit numeric value. Inserting a member
        /// in the middle shifts the numbers and breaks the match.
        /// </summary>
        [EnumMember(Value = "1")]
        BeamControl,
        [EnumMember(Value = "2")]
        CCDM,
        [EnumMember(Value = "3")]
        DBMM,
        [EnumMember(Value = "4")]
        DBMMC,
        [EnumMember(Value = "5")]
        Diagnostics,
        [EnumMember(Value = "6")]
        DVM,
        [EnumMember(Value = "7")]
        Ed,
        [EnumMember(Value = "8")]
        EdAdcSimulator,
        [EnumMember(Value = "9")]
        Imaging,
        [EnumMember(Value = "10")]
        ImagingSimulator,
        [EnumMember(Value = "11")]
        PLTM,
        [EnumMember(Value = "12")]
        RIM,
        [EnumMember(Value = "13")]
        SystemControl,
        [EnumMember(Value = "14")]
        SystemMonitoring,
        [EnumMember(Value = "15")]
        FunctionalTest,
        [EnumMember(Value = "16")]
        Fsd,
        [EnumMember(Value = "17")]
        EbsdController,
        [EnumMember(Value = "18")]
        ScanTracker,
        [EnumMember(Value = "19")]
        EbsdCameraSimulator,
        [EnumMember(Value = "20")]
        OemSynchronization
    }

    /// <summary>
    /// The fields of a discovered component: its identity, how it is categorized, and the Uri used
    /// to connect to it.
    /// </summary>
    public interface IComponentDescriptor
    {
        /// <summary>
        /// Gets the category of the component.
        /// </summary>
        ComponentCategory Category { get; }

        /// <summary>
        /// Gets the description of the component.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the id of the component.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the type of the component.
        /// </summary>
        ComponentType ComponentType { get; }

        /// <summary>
        /// Gets the location the component.
        /// </summary>
        int Location { get; }

        /// <summary>
        /// Gets the UI identifier element of the component.
        /// </summary>
        string UiIdElement { get; }

        /// <summary>
        /// Gets the URI for connection to the component.
        /// </summary>
        Uri Uri { get; }
    }

    /// <summary>
    /// ComponentVersion lets a UI pick its cached interface for each component type.
    /// </summary>
    public interface IFrameworkComponentDescriptor: IComponentDescriptor
    {
        /// <summary>
        /// Version describes the version of the component to enable a UI to download 
        /// a user interface cache based on component types.
        /// </summary>
        ComponentVersion ComponentVersion { get; }
    }
}
