using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
	[DataContract(Name = "ScanObjectPropertyCollections", Namespace = "http://datacontracts.example/beamcontrol")]
	public class ScanObjectPropertyCollections
	{
		[DataMember]
		private readonly List<ScanObjectPropertyCollection> propertyCollections;

		public ScanObjectPropertyCollections()
		{
			this.propertyCollections = new List<ScanObjectPropertyCollection>();
		}

        public void Add<TId, T>(TargetComponentInfo targetComponentInfo, TId id, T value)
        {
            ScanObjectPropertyCollection propertyCollectionCollection = this.GetPropertyCollection(targetComponentInfo);
            propertyCollectionCollection.Add(id, value);
        }

        public void Add<T>(TargetComponentInfo targetComponentInfo, PropertyPath id, T value)
        {
            ScanObjectPropertyCollection propertyCollectionCollection = this.GetPropertyCollection(targetComponentInfo);
            propertyCollectionCollection.Add(id, value);
        }

        internal void AddRange(IEnumerable<ScanObjectPropertyCollection> scanObjectPropertyCollections)
        {
            foreach (ScanObjectPropertyCollection collection in scanObjectPropertyCollections)
            {
                ScanObjectPropertyCollection propertyCollectionCollection = this.GetPropertyCollection(collection.TargetComponentInfo);
                propertyCollectionCollection.AddRange(collection.Properties);
            }
        }

        private ScanObjectPropertyCollection GetPropertyCollection(TargetComponentInfo targetComponentInfo)
        {
            var collection = propertyCollections
                .Where(c => c.TargetComponentInfo == targetComponentInfo)
                .SingleOrDefault();
            if (collection == null)
            {
                collection = new ScanObjectPropertyCollection(targetComponentInfo);
                propertyCollections.Add(collection);
            }
            return collection;
        }

        public Collection<ScanObjectPropertyCollection> PropertyCollections => new Collection<ScanObjectPropertyCollection>(this.propertyCollections);

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var collection in this.propertyCollections)
            {
                builder.AppendLine(collection.ToString());
            }
            return builder.ToString();
        }
	}
}
