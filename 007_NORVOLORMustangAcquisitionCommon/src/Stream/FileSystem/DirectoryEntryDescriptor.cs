/*
 * Serializable description of one directory listing entry: its type, its name and, for files, its
 * length in bytes.
 */
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
	[DataContract(Namespace="http://contracts.example/saturn/common/stream/filesystem", Name="DirectoryEntryDescriptor")]
	[Serializable]
	public class DirectoryEntryDescriptor
	{
		public DirectoryEntryDescriptor(DirectoryEntryType entryType, string entryName)
		: this(entryType, entryName, 0) {
		}

		public DirectoryEntryDescriptor(string entryName, ulong fileLengthBytes)
		: this(DirectoryEntryType.File, entryName, fileLengthBytes) {
		}

		/// <summary>
		/// A File must have a nonzero length, so the public constructor that takes an entry type
		/// throws when given File; other entry types keep a length of 0.
		/// </summary>
		private DirectoryEntryDescriptor(DirectoryEntryType entryType, string entryName, ulong fileLengthBytes) {
			if ((entryType == DirectoryEntryType.File) && (fileLengthBytes == 0)) {
				throw new ArgumentException("A length must be provided for a File", "entryType");
			}

			this.EntryType = entryType;
			this.EntryName = entryName;
			this.FileLengthBytes = fileLengthBytes;
		}

		[DataMember]
		public string EntryName { get; private set; }

		[DataMember]
		public DirectoryEntryType EntryType { get; private set; }

		[DataMember]
		public ulong FileLengthBytes { get; private set; }
	}
}
