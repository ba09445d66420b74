/*
 * Round-trips values through JsonHelper: each test writes with ToJson or ToJsonStream, reads back
 * with FromJsonString or FromJsonStream, and checks that the runtime type comes back and not only
 * the declared one. A base event array, a PropertyObject read as PropertyObject, a capability, a
 * TimeSpan, and exceptions read as Exception are all restored with their concrete types and data.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Capabilities;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed.Detector;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Infrastructure;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyBag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.PropertyParameterTypes.Operation;
    using Xunit;

    /// <summary>
    /// Values, property objects and exceptions written to JSON by JsonHelper and read back.
    /// </summary>
    public class JsonHelperTests
    {
        [Fact]
        public void PropertyObject_RoundTripsWithItsPathValueAndCapability()
        {
            var info = new PropertyObjectInfo(PropertyPath.Create(DetectorPropertyId.DetectorArea), "Detector area", "System.Double", "mm2", PropertyObjectAccessType.ReadWrite, PropertyObjectStorageType.Dynamic, "f3", new CapabilityRange<double>(1, 50));
            // The array is declared as the base event type, so the derived
            // PropertyObjectChangedEventArgs, and the PropertyObject held as its State, have to be
            // rebuilt from type data carried in the JSON.
            var sent = new PropertyBagEventArgsBase[] { new PropertyObjectChangedEventArgs(info.FullPath, PropertyObjectChangeType.PropertyValueChanged, new PropertyObject(info, 12.5, 7, DateTime.Now)) };

            var received = JsonHelper.FromJsonString<PropertyBagEventArgsBase[]>(JsonHelper.ToJson(sent));

            var change = Assert.IsType<PropertyObjectChangedEventArgs>(Assert.Single(received));
            Assert.Equal(PropertyObjectChangeType.PropertyValueChanged, change.ChangeType);
            var value = Assert.IsType<PropertyObject>(change.State);
            // The received path converts to the property id's name as a string.
            Assert.Equal("DetectorArea", (string)value.FullPath);
            Assert.Equal(12.5, value.GetValue<double>());
            Assert.Equal(7, value.ChangeReference);
            // IsWritable reflects the ReadWrite access given in info, and Max is the range's upper
            // bound of 50, so the info and its capability come back with the value.
            Assert.True(value.IsWritable());
            Assert.Equal(50.0, Assert.IsType<CapabilityRange<double>>(value.Capability).Max);
        }

        [Fact]
        public void BoolCapability_IsReadBackWithEachValueOnce()
        {
            // A new CapabilityBool enumerates true then false; the one read back must hold exactly
            // those two, in that order, each once.
            var received = JsonHelper.FromJsonString<CapabilityBool>(JsonHelper.ToJson(new CapabilityBool()));

            Assert.Equal(new[] { true, false }, received.AsEnumerable());
        }

        [Fact]
        public void PropertyObject_SentAsJsonIsReadAsItsPropertysType()
        {
            // Read back only as PropertyObject, each value must come back as its property's type:
            // the enum for OperatingMode and an int for DetectorTypeId.
            var mode = JsonHelper.FromJsonString<PropertyObject>(JsonHelper.ToJson(new PropertyObject(PropertyPath.Create(DetectorPropertyId.OperatingMode), OperatingMode.Manual, 1, DateTime.Now)));
            var count = JsonHelper.FromJsonString<PropertyObject>(JsonHelper.ToJson(new PropertyObject(PropertyPath.Create(DetectorPropertyId.DetectorTypeId), 5, 2, DateTime.Now)));

            Assert.Equal(OperatingMode.Manual, mode.GetValue<OperatingMode>());
            Assert.Equal(5, count.GetValue<int>());
            // Asking for the enum value as an int makes TryGetValue return false rather than
            // throw.
            Assert.False(mode.TryGetValue(out int notANumber));
        }

        [Fact]
        public void TimeSpan_WrittenToAStreamIsReadBack()
        {
            var stream = new MemoryStream();
            TimeSpan.FromSeconds(90).ToJsonStream(stream);

            // The written bytes are copied into a new stream so reading starts at position zero.
            Assert.Equal(TimeSpan.FromSeconds(90), JsonHelper.FromJsonStream<TimeSpan>(new MemoryStream(stream.ToArray())));
        }

        [Fact]
        public void Exception_RoundTripsWithItsTypeMessageDataAndInnerException()
        {
            Exception sent;
            // The exception is thrown and caught so that it carries a stack trace, which must come
            // back unchanged.
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception exception)
            {
                sent = exception;
            }

            // The Data entry is added after the catch and must survive the round trip as well.
            sent.Data["Path"] = "DetectorArea";

            var received = JsonHelper.FromJsonString<Exception>(JsonHelper.ToJson(sent));

            Assert.IsType<InvalidOperationException>(received);
            Assert.Equal("outer", received.Message);
            Assert.Equal("DetectorArea", received.Data["Path"]);
            Assert.Equal("inner", Assert.IsType<ArgumentException>(received.InnerException).Message);
            Assert.Equal(sent.StackTrace, received.StackTrace);
        }

        [Fact]
        public void FaultException_RoundTripsWithItsReasonCodeAndDetail()
        {
            // Reason, code name and action are distinct strings so each can be matched after the
            // round trip; Detail only has to be present.
            var sent = new FaultException<ComponentManagementFault>(new ComponentManagementFault(), new FaultReason("refused"), new FaultCode("Locked"), "access");

            var received = Assert.IsType<FaultException<ComponentManagementFault>>(JsonHelper.FromJsonString<Exception>(JsonHelper.ToJson(sent)));

            Assert.Equal("refused", received.Reason.ToString());
            Assert.Equal("Locked", received.Code.Name);
            Assert.Equal("access", received.Action);
            Assert.NotNull(received.Detail);
        }
    }
}
