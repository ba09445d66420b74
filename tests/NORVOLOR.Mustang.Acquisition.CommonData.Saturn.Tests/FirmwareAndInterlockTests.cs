/*
 * Checks that firmware-update messages round-trip through UpdateProtocolSerializer for the two
 * protocol versions. For the newer version, the address and build version can be read back from a
 * decoded message. It also checks that InterlockStateManager lowers the allowed state while any
 * restriction holds, and raises its change event only when the state really changes. A restriction
 * record is checked to survive the DataContractSerializer.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.FirmwareUpdate;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.Interlock;
    using Xunit;

    /// <summary>
    /// Firmware-update messages and the interlock state of a client.
    /// </summary>
    public class FirmwareAndInterlockTests
    {
        [Fact]
        public void UpdateMessage_IsEncodedAndDecodedWithItsAddressAndBuildVersion()
        {
            var message = UpdateMessageBuilder.WithVersion(UpdateProtocolVersion.Release40).BuildUpdate(IPAddress.IPv6Loopback, 8080, new DateTime(2020, 1, 2, 3, 4, 5));

            // Decoding takes the protocol version, which must match the builder's.
            var decoded = UpdateProtocolSerializer.DecodeMessage(UpdateProtocolSerializer.EncodeMessage(message), UpdateProtocolVersion.Release40);

            Assert.Equal(message, decoded);
            Assert.True(UpdateProtocolSerializer.ExtractBuildVersionV40(decoded, out var buildVersion));
            // The build version is the timestamp's fields as digits: four for the year, then two
            // each for month, day, hour, minute and second.
            Assert.Equal("20200102030405", buildVersion);
            Assert.True(UpdateProtocolSerializer.ExtractIpAddressV40(decoded, out var address));
            // An IPv6 address is written in brackets, followed by a colon and the port.
            Assert.Equal("[::1]:8080", address);
        }

        [Fact]
        public void UpdateMessage_OfTheOlderProtocolKeepsItsCommandAndParameter()
        {
            var message = UpdateMessageBuilder.WithVersion(UpdateProtocolVersion.Release34).BuildPreview(IPAddress.Loopback, 8080);

            Assert.Equal(message, UpdateProtocolSerializer.DecodeMessage(UpdateProtocolSerializer.EncodeMessage(message), UpdateProtocolVersion.Release34));
        }

        [Fact]
        public void InterlockState_IsRestoredOnlyWhenTheLastRestrictionOnItIsRemoved()
        {
            var manager = new InterlockStateManager("client", InterlockState.AllowInsertion | InterlockState.AllowRetraction);
            var stateChanges = 0;
            manager.InterlockStateChanged += (s, e) => stateChanges++;

            // Both restrictions remove AllowInsertion, leaving only AllowRetraction.
            manager.AddInterlockRestriction(InterlockType.Bake, InterlockState.AllowInsertion, InterlockRestrictionReason.Baking, InterlockOrigin.Core);
            manager.AddInterlockRestriction(InterlockType.ChamberPressure, InterlockState.AllowInsertion, InterlockRestrictionReason.ChamberPressureInsufficient, InterlockOrigin.Core);
            Assert.Equal(InterlockState.AllowRetraction, manager.InterlockState);

            // The pressure restriction still holds insertion back, so removing the bake
            // restriction changes nothing.
            manager.RemoveInterlockRestriction(InterlockType.Bake, InterlockState.AllowInsertion, InterlockRestrictionReason.Baking, InterlockOrigin.Core);
            Assert.Equal(InterlockState.AllowRetraction, manager.InterlockState);

            // The last removal restores the initial state and empties the restriction list.
            manager.RemoveInterlockRestriction(InterlockType.ChamberPressure, InterlockState.AllowInsertion, InterlockRestrictionReason.ChamberPressureInsufficient, InterlockOrigin.Core);
            Assert.Equal(InterlockState.AllowInsertion | InterlockState.AllowRetraction, manager.InterlockState);
            Assert.Empty(manager.InterlockStateRestrictions);
            // Two events fire: one on the first restriction and one on the final restore. The
            // second add and the first remove leave the state unchanged and raise none.
            Assert.Equal(2, stateChanges);
        }

        [Fact]
        public void InterlockRestriction_RoundTripsThroughTheDataContractSerializer()
        {
            var manager = new InterlockStateManager("client", InterlockState.AllowInsertion | InterlockState.AllowRetraction);
            manager.AddInterlockRestriction(InterlockType.Bake, InterlockState.AllowInsertion, InterlockRestrictionReason.Baking, InterlockOrigin.Core);
            var serializer = new DataContractSerializer(typeof(InterlockStateRestrictionInfo));
            var stream = new MemoryStream();

            // One restriction on one state yields exactly one restriction record.
            serializer.WriteObject(stream, manager.InterlockStateRestrictions.Single());
            // The stream must be rewound, or ReadObject would start at its end.
            stream.Position = 0;
            var read = (InterlockStateRestrictionInfo)serializer.ReadObject(stream);

            Assert.Equal(InterlockState.AllowInsertion, read.RestrictedState);
            var type = read.InterlockTypeRestrictions.Single();
            Assert.Equal(InterlockType.Bake, type.InterlockType);
            Assert.Equal(InterlockRestrictionReason.Baking, type.RestrictionReasons.Single().InterlockRestrictionReason);
            Assert.Equal(InterlockOrigin.Core, type.RestrictionReasons.Single().InterlockOrigin);
        }
    }
}
