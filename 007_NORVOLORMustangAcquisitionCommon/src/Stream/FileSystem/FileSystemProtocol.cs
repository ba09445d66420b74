/*
 * Shared wire constants for the file system protocol: command and status codes, string encoding,
 * highest supported version, and the byte that starts each command.
 */
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
	public static class FileSystemProtocol
	{
		public enum CommandId
		{
			/// <summary>
			/// Values go on the wire as int32, so member order fixes the numbers: GetFreeSpace is 5
			/// and DeleteFile is 6.
			/// </summary>
			Unknown = 0,
			InitialHandshake,
			ReadDirectory,
			ReadFile,
			WriteFile,
			GetFreeSpace,
			DeleteFile,
			ReadDetectorData,
			WriteDetectorData,
			GetDetectorDataStorageInfo,

			/// <summary>
			/// The newer name of InitialHandshake.
			/// </summary>
			Negotiate = InitialHandshake
		}

		public enum StatusId
		{
			Unknown = 0,
			Success,
			DirectoryPathNotProvided,
			DirectoryPathProvidedWhenPredefinedDirectorySpecified,
			DirectoryNotFound,
			FileNameNotProvided,
			FileNotFound,
			FileAlreadyExists,
			InsufficientSpaceAvailable,
			OperationFailed
		}

		/// <summary>
		/// ASCII, so any character outside that range in a path or name is replaced when written.
		/// </summary>
		public static readonly Encoding PROTOCOL_ENCODING = Encoding.ASCII;
		public static readonly short PROTOCOL_VERSION_MAX = 1;
		public static readonly byte PROTOCOL_SYNCHRONIZATION_BYTE = 127;
	}
}
