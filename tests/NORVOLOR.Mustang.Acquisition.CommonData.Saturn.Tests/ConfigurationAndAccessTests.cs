/*
 * Checks that the JSON configuration block survives a serialize and deserialize round trip only
 * while it is intact. A corrupted body makes Deserialize return false, and a corrupted identifier
 * throws. It also checks that service-access requests and responses decode back to equal objects.
 * The key created under the serial number is deleted afterwards.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.IO;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Security;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemControl.SystemInformation;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access;
    using Xunit;

    /// <summary>
    /// The instrument's JSON configuration block and the service-access request and response files.
    /// </summary>
    public class ConfigurationAndAccessTests
    {
        /// <summary>
        /// Keys are written in one letter case and read in others, so lookup ignores case.
        /// </summary>
        [Fact]
        public void JsonConfiguration_IsReadBackOnlyWhenItsCrcHolds()
        {
            var written = new JsonConfigurationManager();
            written["Gain"] = 5;
            written["Name"] = "detector";
            var block = written.Serialize();

            var read = new JsonConfigurationManager();
            Assert.True(read.Deserialize(new MemoryStream(block)));
            Assert.Equal(5, (int)read["gain"]);
            Assert.Equal("detector", (string)read["NAME"]);

            // Flipping one bit inside the block makes Deserialize report failure by returning
            // false, not by throwing.
            block[6] ^= 0x01;
            Assert.False(new JsonConfigurationManager().Deserialize(new MemoryStream(block)));

            // With both bytes now changed, the identifier error still throws, so that check is not
            // skipped when the other check also fails.
            block[0] ^= 0x01;
            Assert.Throws<ConfigurationIdException>(() => new JsonConfigurationManager().Deserialize(new MemoryStream(block)));
        }

        [Fact]
        public void AccessRequestAndResponse_RoundTripThroughTheirEncodings()
        {
            // The range keeps the serial at exactly six hex digits, matching the key name used in
            // the finally block.
            var serialNumber = (uint)new Random().Next(0x100000, 0xFFFFFF);
            try
            {
                var request = new AccessRequest(DateTime.UtcNow, DateTime.UtcNow, ProductModel.E1, serialNumber, "host", "4.0", "lab", new HostDetails(Guid.NewGuid(), "pc"), "requestor", "0123", AccessFeature.ServiceEngineerTools, AccessDuration.OneDay, "service visit");
                Assert.Equal(request, AccessRequest.Decode(request.Encode()));

                var response = new AccessResponse(request, new Processor("user", "User", "user@example.com", "engineer", "lab", "0123"), DateTime.UtcNow, AccessFeature.ServiceEngineerTools, AccessDuration.OneDay, "granted", 3);
                // A response is decoded against the serial number of the request it answers.
                Assert.Equal(response, AccessResponse.Decode(serialNumber, response.Encode()));
            }
            finally
            {
                // Runs even when an assertion fails, removing the key named by the six-digit hex
                // serial.
                CryptoSecurity.DeleteKey(serialNumber.ToString("X6"));
            }
        }
    }
}
