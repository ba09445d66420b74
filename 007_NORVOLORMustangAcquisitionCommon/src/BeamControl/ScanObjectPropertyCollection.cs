using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Text;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.WriteCollection;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
	[DataContract(Name = "ScanObjectPropertyCollection", Namespace = "http://datacontracts.example/beamcontrol")]
	public class ScanObjectPropertyCollection
	{
        public ScanObjectPropertyCollection(TargetComponentInfo targetComponentInfo)
        {
            TargetComponentInfo = targetComponentInfo;
            this.Properties = new PropertyObjectCollection();
        }

        public void Add<TId, T>(TId id, T value)
        {
            this.Properties.Add(id, value);
        }

        public void Add<T>(PropertyPath id, T value)
        {
            this.Properties.Add(id, value);
        }

        public void AddRange(PropertyObjectCollection propertyObjectCollection)
        {
            this.Properties.AddRange(propertyObjectCollection.Collection);
        }

        [DataMember]
        public PropertyObjectCollection Properties
        {
            get;
            private set;
        }

        [DataMember]
        public TargetComponentInfo TargetComponentInfo {
            get;
            private set;
        }
        public override string ToString()
		{
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"Target: {TargetComponentInfo}");
            sb.AppendLine($"{Properties}");
            return sb.ToString();
		}
	}
}
