/*
 * Declares file-store operations: delete, free space, directory listing, read and write. Each
 * comes in two overloads, one that addresses the directory by DirectoryId and one that uses a path
 * string. Every call except GetFreeSpace also takes a FileType. The client is IDisposable, so
 * callers should dispose it when they are done.
 */
using System;
using System.Collections.Generic;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
   public interface IFileSystemClient : IDisposable
   {
	  void DeleteFile(DirectoryId directoryId, string fileName, FileType fileType);
	  void DeleteFile(string directoryPath, string fileName, FileType fileType);
	  ulong GetFreeSpace(DirectoryId directoryId);
	  ulong GetFreeSpace(string directoryPath);
	  IEnumerable<DirectoryEntryDescriptor> ReadDirectory(DirectoryId directoryId, FileType fileType, bool includeDirectories);
	  IEnumerable<DirectoryEntryDescriptor> ReadDirectory(string path, FileType fileType, bool includeDirectories);
	  byte[] ReadFile(DirectoryId directoryId, string fileName, FileType fileType);
	  byte[] ReadFile(string directoryPath, string fileName, FileType fileType);
	  void WriteFile(DirectoryId directoryId, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents);
	  void WriteFile(string directoryPath, string fileName, FileType fileType, bool overwriteExisting, byte[] fileContents);
   }
}
