/*
 * Checks Sentinel telemetry: a spot telemetry message logged at Notice through the two Sentinel
 * appenders, and the JSON form of entity-tag and file-upload messages. The first test wires
 * log4net in code. A memory appender on the SysLogger logger captures what the Sentinel appender
 * passes on, and the local appender writes into a fresh temporary folder set through a static
 * path. The test deletes that folder at the end.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;
    using Newtonsoft.Json;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.EntityTag;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.FileUpload;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary.Sentinel.SpotTelemetry;
    using Xunit;

    /// <summary>
    /// Sentinel telemetry messages logged through the Sentinel appenders.
    /// </summary>
    public class SentinelTests
    {
        [Fact]
        public void TelemetryMessage_IsPassedToTheJournalAndSavedLocally()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            var journal = new MemoryAppender();
            ((Logger)hierarchy.GetLogger("SysLogger")).AddAppender(journal);
            var sentinel = (Logger)hierarchy.GetLogger("SentinelTests");
            sentinel.AddAppender(new SentinelLogger());
            sentinel.AddAppender(new SentinelLocalLogger());
            // With additivity off, the event reaches only the two Sentinel appenders and not
            // appenders on ancestor loggers.
            sentinel.Additivity = false;
            // Marks the repository configured so that logging proceeds without a configuration
            // file.
            hierarchy.Configured = true;
            // A folder with a new GUID in its name keeps the single file check below from seeing
            // files from other runs.
            SentinelLocalLogger.LocalLogDestinationPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sentinel-" + Guid.NewGuid())).FullName;

            var message = new SpotTelemetryMessage();
            message.AddNominalComponentMeasurements(SetMode.ModeAppend, "Detector");
            LogManager.GetLogger("SentinelTests").Notice(message);

            // The Sentinel appender is expected to forward exactly one event to SysLogger, at
            // Notice level, as "Sentinel: " followed by the message's JSON.
            var logged = Assert.Single(journal.GetEvents());
            Assert.Equal(Level.Notice, logged.Level);
            Assert.StartsWith("Sentinel: {", (string)logged.MessageObject);
            Assert.Contains("\"NominalComponentMeasurements\":[\"Detector\"]", (string)logged.MessageObject);
            var saved = Directory.GetFiles(SentinelLocalLogger.LocalLogDestinationPath).Single();
            // The local file holds the same text as the forwarded event; TrimEnd drops the
            // trailing line break.
            Assert.Equal((string)logged.MessageObject, File.ReadAllText(saved).TrimEnd());
            Directory.Delete(SentinelLocalLogger.LocalLogDestinationPath, true);
        }

        [Fact]
        public void EntityTagMessage_SendsTheTagsToClearUnderClearTags()
        {
            var message = new EntityTagMessage(new Collection<string> { "Baking" }, new Collection<string> { "Venting" });

            // The second collection passed to the constructor is the one serialized under
            // ClearTags.
            Assert.Contains("\"ClearTags\":[\"Venting\"]", JsonConvert.SerializeObject(message));
        }

        [Fact]
        public void FileUploadMessage_KeepsItsFileNameWhenReadBack()
        {
            var message = new FileUploadMessage { MessageId = 7 };
            message.FileName = "a.log";

            var received = JsonConvert.DeserializeObject<FileUploadMessage>(JsonConvert.SerializeObject(message));

            // The name read back is expected to be the MessageId, a directory separator and then
            // the name that was set, so on Windows it reads 7\a.log.
            Assert.Equal("7" + Path.DirectorySeparatorChar + "a.log", received.FileName);
        }
    }
}
