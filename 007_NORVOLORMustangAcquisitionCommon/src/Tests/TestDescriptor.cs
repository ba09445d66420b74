/*
 * Identifies a test by name and description, together with the component it comes from and,
 * optionally, a configuration file path, as a data contract.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
	[DataContract(Name = "TestDescriptor", Namespace = "http://data.example/saturn/common/tests")]
	public class TestDescriptor
	{
		/// <summary>
		/// This form leaves ConfigFilePath null.
		/// </summary>
		public TestDescriptor(string name, string description, IComponentDescriptor sourceComponent)
		{
			this.Name = name;
			this.Description = description;
			// The cast yields null for any IComponentDescriptor that is not a ComponentDescriptor,
			// so SourceComponent can be null without an error.
			this.SourceComponent = sourceComponent as ComponentDescriptor;
		}

		[JsonConstructor]
		public TestDescriptor(string name, string description, IComponentDescriptor sourceComponent, string configFilePath)
		{
			this.Name = name;
			this.Description = description;
			this.SourceComponent = sourceComponent as ComponentDescriptor;
			this.ConfigFilePath = configFilePath;
		}

		[DataMember]
		public string Description
		{
			get;
			private set;
		}

		[DataMember]
		public string Name
		{
			get;
			private set;
		}

		[DataMember]
		public ComponentDescriptor SourceComponent
		{
			get;
			private set;
		}

		[DataMember]
		public string ConfigFilePath
		{
			get;
			private set;
		}
	}
}
