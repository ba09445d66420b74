/*
 * Tests the file-system, data-stream and log clients against servers run in the test process.
 * xUnit builds this class anew for each test, so every test gets its own temporary root and a
 * FileSystemServer on a free port, and Dispose stops the server and deletes the root. Tests
 * prepare files directly under the root, act through a client from Connect, then check the disk.
 * WaitFor and the locked Count let a test wait for work done on other threads.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using NORVOLOR.Instrument.Saturn;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ComponentManagement;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem;
    using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary;
    using Xunit;

    /// <summary>
    /// The instrument's file-system, data-stream and log clients, talking to the instrument stand-in on this machine.
    /// </summary>
    public sealed class InstrumentClientTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid per instance keeps tests from sharing or clashing over directories.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "instrument-" + Guid.NewGuid());

        private readonly FileSystemServer fileSystem;

        public InstrumentClientTests()
        {
            // The second argument is the capacity: 1000 bytes, as the free-space test shows. Tests
            // write straight into Reports, Temporary and Logs, so the server setup provides those
            // folders.
            fileSystem = new FileSystemServer(root, 1000);
            // Port 0 takes a free port, read back later through fileSystem.Port.
            fileSystem.Start(0);
        }

        public void Dispose()
        {
            fileSystem.Dispose();
            // The server is stopped first, then the whole tree is removed recursively.
            Directory.Delete(root, true);
        }

        [Fact]
        public void ReadDirectory_ListsTheDirectorysEntries()
        {
            Directory.CreateDirectory(Path.Combine(root, "Logs", "old"));
            File.WriteAllText(Path.Combine(root, "Logs", "a.log"), "abc");

            using (var client = Connect())
            {
                // The subdirectory is listed before the file, and the test fixes that order.
                var entries = client.ReadDirectory(DirectoryId.Logs, FileType.Client_FullyGlobal, true).ToList();

                Assert.Equal(new[] { "old", "a.log" }, entries.Select(e => e.EntryName));
                Assert.Equal(DirectoryEntryType.Directory, entries[0].EntryType);
                // "abc" is three bytes.
                Assert.Equal(3UL, entries[1].FileLengthBytes);
            }
        }

        [Fact]
        public void ReadFile_ReturnsTheFilesContents()
        {
            File.WriteAllText(Path.Combine(root, "Reports", "r.txt"), "report");

            using (var client = Connect())
            {
                // ReadFile also accepts a directory path string in place of a DirectoryId.
                Assert.Equal("report", System.Text.Encoding.ASCII.GetString(client.ReadFile("/Reports", "r.txt", FileType.Client_Private)));
            }
        }

        [Fact]
        public void WriteFile_StoresTheFileOnTheDevice()
        {
            using (var client = Connect())
            {
                client.WriteFile(DirectoryId.Firmware, "fw.bin", FileType.FirmwareInternal, false, new byte[] { 1, 2, 3 });
            }

            // Checked after the client is disposed, straight from the file under the server root.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(root, "Firmware", "fw.bin")));
        }

        [Fact]
        public void WriteFile_RefusesToReplaceAFileUnlessAskedTo()
        {
            using (var client = Connect())
            {
                client.WriteFile(DirectoryId.AppData, "s.json", FileType.Client_Private, false, new byte[] { 1 });

                // With the overwrite flag false, an existing file makes the write throw
                // IOException. With it true, the third write replaces the contents.
                Assert.Throws<IOException>(() => client.WriteFile(DirectoryId.AppData, "s.json", FileType.Client_Private, false, new byte[] { 2 }));
                client.WriteFile(DirectoryId.AppData, "s.json", FileType.Client_Private, true, new byte[] { 3 });
            }

            Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(Path.Combine(root, "AppData", "s.json")));
        }

        [Fact]
        public void DeleteFile_RemovesTheFile()
        {
            File.WriteAllText(Path.Combine(root, "Temporary", "t.tmp"), "t");

            using (var client = Connect())
            {
                client.DeleteFile(DirectoryId.Temporary, "t.tmp", FileType.Client_TypeGlobal);
            }

            Assert.False(File.Exists(Path.Combine(root, "Temporary", "t.tmp")));
        }

        [Fact]
        public void GetFreeSpace_IsTheCapacityLeft()
        {
            File.WriteAllBytes(Path.Combine(root, "Logs", "a.log"), new byte[100]);

            using (var client = Connect())
            {
                // 1000 bytes of capacity minus the 100-byte file leaves 900. The file is in Logs
                // and the query names AppData, so the capacity is shared across directories.
                Assert.Equal(900UL, client.GetFreeSpace(DirectoryId.AppData));
            }
        }

        [Fact]
        public void FailedCommands_ThrowByStatus_AndLeaveTheConnectionUsable()
        {
            using (var client = Connect())
            {
                Assert.Throws<FileNotFoundException>(() => client.ReadFile(DirectoryId.Logs, "none.log", FileType.Client_FullyGlobal));
                Assert.Throws<DirectoryNotFoundException>(() => client.ReadDirectory("/none", FileType.Client_FullyGlobal, false));
                Assert.Throws<ArgumentException>(() => client.DeleteFile(" ", "a.log", FileType.Client_FullyGlobal));

                // A successful call after three failures shows errors leave the connection in
                // step. Logs is empty in this test.
                Assert.Empty(client.ReadDirectory(DirectoryId.Logs, FileType.Client_FullyGlobal, false));
            }
        }

        [Fact]
        public void Connecting_FailsWhenTheDeviceOffersNoVersionTheClientSpeaks()
        {
            // With no version to agree on, connecting throws.
            fileSystem.MaxProtocolVersion = 0;

            Assert.Throws<InvalidOperationException>(() => Connect());
        }

        [Fact]
        public void DbmmTcpConsumer_NegotiatesThenHandsOnWholeRecords()
        {
            var records = new List<int>();
            // The handler returns how many bytes it consumed. It takes whole 4-byte records only,
            // so a partial record must be kept by the consumer and offered again with the next
            // bytes.
            DataHandler handler = (data, count, context) =>
            {
                var whole = count - (count % 4);
                for (var i = 0; i < whole; i += 4)
                {
                    // The handler runs on the consumer's reading thread while the test reads the
                    // list, hence the lock.
                    lock (records)
                    {
                        records.Add(BitConverter.ToInt32(data, i));
                    }
                }

                return whole;
            };

            using (var stream = new DataStreamServer())
            {
                var port = stream.Start(0);
                using (var consumer = new DbmmTcpConsumer(IPAddress.Loopback, port, 64, handler, null, "acquisition"))
                {
                    consumer.Start();
                    var bytes = BitConverter.GetBytes(7).Concat(BitConverter.GetBytes(8)).ToArray();
                    // Six bytes arrive first: the handler consumes 4, giving record 7, and 2 bytes
                    // remain. Waiting before sending the last 2 makes the consumer join them into
                    // record 8.
                    stream.Send(bytes.Take(6).ToArray());
                    WaitFor(() => Count(records) == 1);
                    stream.Send(bytes.Skip(6).ToArray());
                    WaitFor(() => Count(records) == 2);
                }
            }

            Assert.Equal(new[] { 7, 8 }, records);
        }

        [Fact]
        public void DbmmTcpConsumer_EndsItsReadLoopWhenTheDeviceClosesTheStream()
        {
            // A bare listener plays the device: it reads one line from the consumer, answers "ok",
            // then closes the connection.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var device = Task.Run(() =>
            {
                using (var connection = listener.AcceptTcpClient())
                {
                    var stream = connection.GetStream();
                    new StreamReader(stream).ReadLine();
                    var writer = new StreamWriter(stream);
                    writer.WriteLine("ok");
                    writer.Flush();
                }
            });

            using (var consumer = new DbmmTcpConsumer(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port, 64, (data, count, context) => count, null, "acquisition"))
            {
                consumer.Start();
                // Once the device task ends the socket is closed, so the read loop should finish
                // within 10 seconds.
                device.Wait();

                Assert.True(consumer.ReadLoopTask.Wait(TimeSpan.FromSeconds(10)));
            }

            listener.Stop();
        }

        [Fact]
        public void LogClientConnection_ShakesHandsAndSendsItsJournal()
        {
            using (var server = new LogServer(LogFormatter.LogCompressType.LogFormatCompressed))
            {
                var port = server.Start(0);
                // Constructing the connection performs the handshake, after which the server's
                // system name and the agreed compression are known.
                using (var connection = new LogClientConnection("127.0.0.1", port, LogFormatter.LogMsgType.LogMsgTypeJournal, null, 1000))
                {
                    Assert.Equal(Environment.MachineName, connection.ServerSystemName);
                    Assert.Equal(LogFormatter.LogCompressType.LogFormatCompressed, connection.UsingCompression);

                    connection.LogTcpSendData("detector cooled");
                    connection.LogTcpSendData(-1);

                    // The -1 sent after the text is what LogTcpRecvData returns.
                    Assert.Equal(-1, connection.LogTcpRecvData());
                    WaitFor(() => server.Journal.Count == 1);
                }

                // Read after the connection is disposed, from the entry the server stored.
                Assert.Equal("detector cooled", server.Journal[0]);
            }
        }

        [Fact]
        public void LogClientConnection_WithoutWaiting_FailsWhenNoServerListens()
        {
            // The port is bound and released again, so nothing listens on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The false argument makes the constructor throw at once instead of waiting for a
            // server.
            Assert.Throws<SocketException>(() => new LogClientConnection("127.0.0.1", port, false));
        }

        /// <summary>
        /// Each call opens a new client, which the caller disposes.
        /// </summary>
        private FileSystemTcpClient Connect()
        {
            return new FileSystemTcpClient(IPAddress.Loopback, fileSystem.Port, "ed", ComponentType.Ed, "tests");
        }

        private static int Count(List<int> records)
        {
            lock (records)
            {
                return records.Count;
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Spins for up to 30 seconds and fails the test if the condition never holds.
            Assert.True(SpinWait.SpinUntil(condition, 30000));
        }
    }
}
