// Stand-in for the instrument's file-system service, a device service that can't be had here. It
// speaks the protocol of 007's FileSystemTcpClient and keeps the device's directories as folders
// under a folder on this machine, with a storage capacity that the caller sets. File types are
// not kept: every file is listed, read and deleted whatever type is asked for.
namespace NORVOLOR.Instrument.Saturn
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// The instrument's file-system service: handshake, read directory, read, write and delete
    /// file, free space.
    /// </summary>
    public class FileSystemServer : InstrumentServer
    {
        private const byte SynchronizationByte = 127;

        private const short Specific = 6;

        private static readonly Encoding ProtocolEncoding = Encoding.ASCII;

        // The device's own directories, by directory id; Unknown (0) and Specific (6) name none.
        private static readonly string[] PredefinedDirectories = { null, "AppData", "DownstreamDeviceFirmware", "Firmware", "Logs", "Reports", null, "Temporary" };

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemServer"/> class, creating the
        /// device's directories under <paramref name="rootFolder"/>.
        /// </summary>
        public FileSystemServer(string rootFolder, ulong capacityBytes)
        {
            RootFolder = rootFolder;
            CapacityBytes = capacityBytes;
            foreach (var directory in PredefinedDirectories.Where(d => d != null))
            {
                Directory.CreateDirectory(Path.Combine(rootFolder, directory));
            }
        }

        private enum CommandId
        {
            Negotiate = 1,
            ReadDirectory,
            ReadFile,
            WriteFile,
            GetFreeSpace,
            DeleteFile
        }

        private enum StatusId
        {
            Success = 1,
            DirectoryPathNotProvided,
            DirectoryPathProvidedWhenPredefinedDirectorySpecified,
            DirectoryNotFound,
            FileNameNotProvided,
            FileNotFound,
            FileAlreadyExists,
            InsufficientSpaceAvailable
        }

        /// <summary>
        /// Gets the folder on this machine that holds the device's files.
        /// </summary>
        public string RootFolder { get; }

        /// <summary>
        /// Gets the device's storage capacity, shared by all its directories.
        /// </summary>
        public ulong CapacityBytes { get; }

        /// <summary>
        /// Gets or sets the highest protocol version the device speaks.
        /// </summary>
        public short MaxProtocolVersion { get; set; } = 1;

        /// <summary>
        /// Answers the commands of one client, each request frame starting with the synchronization byte.
        /// </summary>
        protected override void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var request = new BinaryReader(stream, ProtocolEncoding);
            while (true)
            {
                if (request.ReadByte() != SynchronizationByte)
                {
                    continue;
                }

                var commandId = (CommandId)request.ReadInt32();
                using (var reply = new MemoryStream())
                {
                    var replyWriter = new BinaryWriter(reply, ProtocolEncoding);
                    replyWriter.Write((int)commandId);
                    switch (commandId)
                    {
                        case CommandId.Negotiate:
                            Negotiate(request, replyWriter);
                            break;
                        case CommandId.ReadDirectory:
                            ReadDirectory(request, replyWriter);
                            break;
                        case CommandId.ReadFile:
                            ReadFile(request, replyWriter);
                            break;
                        case CommandId.WriteFile:
                            WriteFile(request, replyWriter);
                            break;
                        case CommandId.GetFreeSpace:
                            GetFreeSpace(request, replyWriter);
                            break;
                        case CommandId.DeleteFile:
                            DeleteFile(request, replyWriter);
                            break;
                        default:
                            // The rest of an unknown request can't be parsed.
                            return;
                    }

                    replyWriter.Flush();
                    reply.WriteTo(stream);
                }
            }
        }

        private void Negotiate(BinaryReader request, BinaryWriter reply)
        {
            var proposedVersion = request.ReadInt16();
            request.ReadString();
            request.ReadInt16();
            request.ReadString();

            var version = Math.Min(proposedVersion, MaxProtocolVersion);
            reply.Write(version);
            reply.Write(version == proposedVersion);
        }

        private void ReadDirectory(BinaryReader request, BinaryWriter reply)
        {
            var directoryId = request.ReadInt16();
            var directoryPath = request.ReadString();
            request.ReadInt16();
            var includeDirectories = request.ReadBoolean();

            if (Reply(reply, ResolveDirectory(directoryId, ref directoryPath)))
            {
                var folder = LocalPath(directoryPath);
                var directories = includeDirectories ? Directory.GetDirectories(folder) : new string[0];
                var files = Directory.GetFiles(folder);
                reply.Write(directoryId);
                reply.Write(directoryPath);
                reply.Write(directories.Length + files.Length);
                foreach (var directory in directories)
                {
                    reply.Write((short)1);
                    reply.Write(Path.GetFileName(directory));
                }

                foreach (var file in files)
                {
                    reply.Write((short)2);
                    reply.Write(Path.GetFileName(file));
                    reply.Write((ulong)new FileInfo(file).Length);
                }
            }
        }

        private void ReadFile(BinaryReader request, BinaryWriter reply)
        {
            var directoryId = request.ReadInt16();
            var directoryPath = request.ReadString();
            var fileName = request.ReadString();
            request.ReadInt16();

            if (Reply(reply, ResolveFile(directoryId, ref directoryPath, fileName, true)))
            {
                var contents = File.ReadAllBytes(LocalPath(directoryPath, fileName));
                reply.Write(directoryId);
                reply.Write(directoryPath);
                reply.Write(fileName);
                reply.Write(contents.Length);
                reply.Write(contents);
            }
        }

        private void WriteFile(BinaryReader request, BinaryWriter reply)
        {
            var directoryId = request.ReadInt16();
            var directoryPath = request.ReadString();
            var fileName = request.ReadString();
            request.ReadInt16();
            var overwriteExisting = request.ReadBoolean();
            var contents = request.ReadBytes(request.ReadInt32());

            var status = ResolveFile(directoryId, ref directoryPath, fileName, false);
            if (status == StatusId.Success)
            {
                var file = new FileInfo(LocalPath(directoryPath, fileName));
                if (file.Exists && !overwriteExisting)
                {
                    status = StatusId.FileAlreadyExists;
                }
                else if ((ulong)contents.Length > FreeSpace() + (file.Exists ? (ulong)file.Length : 0))
                {
                    status = StatusId.InsufficientSpaceAvailable;
                }
                else
                {
                    File.WriteAllBytes(file.FullName, contents);
                }
            }

            Reply(reply, status);
        }

        private void GetFreeSpace(BinaryReader request, BinaryWriter reply)
        {
            var directoryId = request.ReadInt16();
            var directoryPath = request.ReadString();

            if (Reply(reply, ResolveDirectory(directoryId, ref directoryPath)))
            {
                reply.Write(directoryId);
                reply.Write(directoryPath);
                reply.Write(FreeSpace());
            }
        }

        private void DeleteFile(BinaryReader request, BinaryWriter reply)
        {
            var directoryId = request.ReadInt16();
            var directoryPath = request.ReadString();
            var fileName = request.ReadString();
            request.ReadInt16();

            if (Reply(reply, ResolveFile(directoryId, ref directoryPath, fileName, true)))
            {
                File.Delete(LocalPath(directoryPath, fileName));
                reply.Write(directoryId);
                reply.Write(directoryPath);
                reply.Write(fileName);
            }
        }

        private static bool Reply(BinaryWriter reply, StatusId status)
        {
            reply.Write((int)status);
            return status == StatusId.Success;
        }

        /// <summary>
        /// Checks the directory a request names and resolves it to its path on the device.
        /// </summary>
        private StatusId ResolveDirectory(short directoryId, ref string directoryPath)
        {
            if (directoryId == Specific)
            {
                if (string.IsNullOrWhiteSpace(directoryPath))
                {
                    return StatusId.DirectoryPathNotProvided;
                }
            }
            else if (directoryPath.Length > 0)
            {
                return StatusId.DirectoryPathProvidedWhenPredefinedDirectorySpecified;
            }
            else if (directoryId <= 0 || directoryId >= PredefinedDirectories.Length || PredefinedDirectories[directoryId] == null)
            {
                return StatusId.DirectoryNotFound;
            }
            else
            {
                directoryPath = "/" + PredefinedDirectories[directoryId];
            }

            return Directory.Exists(LocalPath(directoryPath)) ? StatusId.Success : StatusId.DirectoryNotFound;
        }

        private StatusId ResolveFile(short directoryId, ref string directoryPath, string fileName, bool mustExist)
        {
            var status = ResolveDirectory(directoryId, ref directoryPath);
            if (status != StatusId.Success)
            {
                return status;
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                return StatusId.FileNameNotProvided;
            }

            return !mustExist || File.Exists(LocalPath(directoryPath, fileName)) ? StatusId.Success : StatusId.FileNotFound;
        }

        private ulong FreeSpace()
        {
            var used = (ulong)Directory.GetFiles(RootFolder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            return used < CapacityBytes ? CapacityBytes - used : 0;
        }

        /// <summary>
        /// Maps a path on the device, rooted at "/", to this machine.
        /// </summary>
        private string LocalPath(string devicePath, string fileName = "")
        {
            return Path.Combine(RootFolder, devicePath.TrimStart('/'), fileName);
        }
    }
}
