/*
 * Exercises a property bag holding one dynamic property, which is backed by the area field and
 * limited to a 1–50 range, and one bag-stored flag. Tests read and write it directly, by dotted
 * path through a parent bag, through a proxy property and through the shared inventory. Others
 * apply validated write collections and count the change events they raise, check
 * culture-independent text conversion and try the capability validators on their own. xUnit builds
 * a new instance of the class for every test, so each test starts with area at 10.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using Microsoft.Practices.EnterpriseLibrary.Validation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag.PropertyObjectManagers.Generic;
    using Xunit;

    /// <summary>
    /// A bag defined from the detector's property ids, read and written by id, by path and in batches.
    /// </summary>
    public class PropertyBagTests
    {
        /// <summary>
        /// Backing store for the dynamic DetectorArea property: the getter and setter lambdas in
        /// CreateDetectorBag read and write this field, so tests assert on it to see which values
        /// actually reached the property.
        /// </summary>
        private double area = 10;

        private PropertyBag CreateDetectorBag()
        {
            var bag = new PropertyBag("Detector", true);
            // The bag keeps no copy of this value; every read calls the getter lambda and every
            // accepted write calls the setter.
            bag.AddDynamicProperty(DetectorPropertyId.DetectorArea, () => area, v => area = v);
            // Bounds 1 and 50 are why writes of 12.5, 20 and 30 pass in the tests below while 60.0
            // is refused.
            bag.SetCapability(DetectorPropertyId.DetectorArea, new CapabilityRange<double>(1, 50));
            bag.AddBagStoredProperty(DetectorPropertyId.Windowless, false);
            return bag;
        }

        [Fact]
        public void Bag_IsReadAndWrittenByIdAndByPathThroughAChildBag()
        {
            var detector = CreateDetectorBag();
            var system = new PropertyBag("System", true);
            system.AddChildbagProperty("Det", detector);

            // The path starts with the child name "Det" given to AddChildbagProperty, not with the
            // child bag's own name "Detector".
            system.SetValue("Det.DetectorArea", 12.5);

            Assert.Equal(12.5, detector.GetValue<DetectorPropertyId, double>(DetectorPropertyId.DetectorArea));
            Assert.Equal(12.5, system.GetValue<double>("Det.DetectorArea"));
            // A bare property name is found inside the child bag, and the reported full path
            // includes the child's prefix.
            var info = system.FindObjectInformation("DetectorArea");
            Assert.Equal("Det.DetectorArea", (string)info.FullPath);
            Assert.Equal("Detector area", info.DisplayName);
            Assert.Equal("mm2", info.Units);
        }

        [Fact]
        public void ProxyProperty_ReadsWritesAndReportsTheRemoteProperty()
        {
            var detector = CreateDetectorBag();
            var system = new PropertyBag("System", true);
            // The system bag stores nothing for this property: reads and writes are forwarded to
            // the detector bag, so the write below lands in the area field.
            system.AddProxyProperty(DetectorPropertyId.DetectorArea, DetectorPropertyId.DetectorArea, detector);
            PropertyObjectChangedEventArgs seen = null;
            // Only the last event is kept; it is expected to carry the path as seen on the system
            // bag, not the detector's.
            system.PropertyChanged += (s, e) => seen = e;

            system.SetValue("DetectorArea", 30.0);

            Assert.Equal(30.0, area);
            Assert.Equal(30.0, system.GetValue<double>("DetectorArea"));
            Assert.Equal("DetectorArea", (string)seen.FullPath);
            Assert.Equal(30.0, seen.State);
        }

        [Fact]
        public void Bag_IsServedByTheInventoryUntilDisposed()
        {
            var bag = new PropertyBag("Listed", false);
            bag.AddBagStoredProperty(DetectorPropertyId.Windowless, true);

            // The inventory resolves a path made of the bag's Reference, a dot and the property
            // name.
            Assert.True(PropertyBagInventory.Instance.GetValue<bool>(bag.Reference + ".Windowless"));

            bag.Dispose();
            Assert.False(PropertyBagInventory.Instance.Contains(bag.Reference.ToString()));
        }

        [Fact]
        public void StoredProperty_FirstReadOfAnUnsetValueNotifiesTheDefault()
        {
            var bag = new PropertyBag("Detector", true);
            // The cast to the concrete stored-property manager is what gives access to ClearCache.
            var stored = (PropertyObjectManagerLocalStoredProperty<string>)bag.AddBagStoredProperty(DetectorPropertyId.ElectronicsId, "E1");
            PropertyObjectChangedEventArgs seen = null;
            bag.PropertyChanged += (s, e) => seen = e;

            // With the cache cleared, the first read falls back to the default "E1" and raises
            // PropertyChanged carrying that value as its state.
            stored.ClearCache();

            Assert.Equal("E1", bag.GetValue<string>("ElectronicsId"));
            Assert.Equal("E1", seen.State);
        }

        [Fact]
        public void WriteCollection_IsValidatedAndAppliedOrRefusedWithItsResults()
        {
            var bag = CreateDetectorBag();
            var applied = 0;
            // Only WriteCollectionApplied events are counted, so value-change events raised by the
            // same writes don't affect the count.
            bag.PropertyChanged += (s, e) => applied += e.ChangeType == PropertyObjectChangeType.WriteCollectionApplied ? 1 : 0;

            var accepted = bag.CreateWriteCollection();
            // An int is accepted for the double property and converted, so area reads back as
            // 20.0.
            accepted.Add(DetectorPropertyId.DetectorArea, 20);
            accepted.Add(DetectorPropertyId.Windowless, true);
            Assert.True(bag.SetWriteCollection(accepted, new ValidationResults()));
            Assert.Equal(20.0, area);
            Assert.True(bag.GetValue<DetectorPropertyId, bool>(DetectorPropertyId.Windowless));
            // One applied event covers the whole collection of two values.
            Assert.Equal(1, applied);

            var refused = bag.CreateWriteCollection();
            refused.Add(DetectorPropertyId.Windowless, false);
            // 60.0 is above the range maximum of 50, so the whole collection is refused. The
            // Windowless change listed before it is not applied either: Windowless stays true,
            // area stays 20 and no new applied event is raised.
            refused.Add(DetectorPropertyId.DetectorArea, 60.0);
            var results = new ValidationResults();
            Assert.False(bag.SetWriteCollection(refused, results));
            // Exactly one result is expected, and it is keyed by the name of the failing property.
            Assert.Equal("DetectorArea", results.Single().Key);
            Assert.Equal(20.0, area);
            Assert.True(bag.GetValue<DetectorPropertyId, bool>(DetectorPropertyId.Windowless));
            Assert.Equal(1, applied);
        }

        [Fact]
        public void WriteCollection_WithAValueOfTheWrongTypeIsRefused()
        {
            var bag = CreateDetectorBag();
            var collection = bag.CreateWriteCollection();
            collection.Add(DetectorPropertyId.DetectorArea, "large");
            var results = new ValidationResults();

            // ValidateWriteCollection only checks; "large" cannot be converted to double, and the
            // result message says so.
            Assert.False(bag.ValidateWriteCollection(collection, results));
            Assert.Contains("could not be converted", results.Single().Message);
        }

        [Fact]
        public void TextValue_IsConvertedWithTheInvariantCultureOnACommaCultureHost()
        {
            var bag = CreateDetectorBag();
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so parsing "12.5" with the thread
            // culture would not give 12.5; the test expects the invariant culture to be used
            // instead.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                bag.SetValue("DetectorArea", "12.5");
            }
            finally
            {
                // Restored in finally so later code on this thread does not inherit the German
                // culture, even if the write throws.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(12.5, area);
        }

        [Fact]
        public void Capabilities_CheckRangesSteppedRangesAndLists()
        {
            var range = new CapabilityRange<double>(0, 10).GetValidator();
            // The upper bound is inclusive: exactly 10.0 is valid.
            Assert.True(range.Validate(10.0).IsValid);
            Assert.False(range.Validate(10.5).IsValid);

            // The stepped range rounds to its decimal places before the bounds are checked.
            var stepped = new CapabilitySteppedRange<double>(0, 10, 0.5, 1).GetValidator();
            // 10.04 rounds to 10.0 at one decimal place and is inside the range; 10.06 rounds to
            // 10.1 and is above 10.
            Assert.True(stepped.Validate(10.04).IsValid);
            Assert.False(stepped.Validate(10.06).IsValid);

            var list = new CapabilityList<int>(1, 2, 4).GetValidator();
            Assert.True(list.Validate(4).IsValid);
            // 3 lies between listed values but is not itself in the list, so it is refused with
            // the generic message.
            Assert.Equal("The value is not a valid value for the property.", list.Validate(3).Single().Message);
        }

        [Fact]
        public void CameraStatusPropertyId_RoundTripsThroughTheDataContractSerializer()
        {
            var serializer = new DataContractSerializer(typeof(EbsdCameraStatusPropertyId));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, EbsdCameraStatusPropertyId.Sensor_Temperature);
            // Rewinds the stream so ReadObject starts at the bytes WriteObject just wrote.
            stream.Position = 0;

            Assert.Equal(EbsdCameraStatusPropertyId.Sensor_Temperature, serializer.ReadObject(stream));
        }
    }
}
