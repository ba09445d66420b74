using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SystemDiagnostics.Access
{
	/// <summary>
	///		Access storage
	/// </summary>
	static class AccessStorage
	{
		private const string FILENAME_SYSTEM_DATETIME_ADJUSTED = "NORVOLOR-E063F00EE1214AF78D3C0135192E273F";

		// Specifies the virt block device, which is accessed on the actual partition 2
		private const ushort PARTITION_INDEX_CACHED_RESPONSE_FILE_DATA = 2;

		private const string PATH_ACCESS_RESPONSE_DIRECTORY = "/usr/norvolor/appdata/accessresponses";
		private const string PATH_TMP = "/tmp";
		private const string PATH_CACHED_RESPONSE_FILE_DATA = "/dev/mtd";

		/// <summary>
		///		Path where access response files are stored
		/// </summary>
		public static string AccessResponseFilesPath
		{
			get
			{
				return PATH_ACCESS_RESPONSE_DIRECTORY;
			}
		}

		/// <summary>
		///		Path to the cached response file
		/// </summary>
		public static string CachedResponseFileData
		{
			get
			{
				// Appends the partition index to the device prefix, e.g. "/dev/mtd" + 2 →
				// "/dev/mtd2".
				return string.Format("{0}{1}", PATH_CACHED_RESPONSE_FILE_DATA, PARTITION_INDEX_CACHED_RESPONSE_FILE_DATA);
			}
		}

		/// <summary>
		///		Cache response file partition
		/// </summary>
		public static ushort CachedResponseFilePartition
		{
			get
			{
				// This and CachedResponseFileData share one constant, so the partition index and
				// the device path always agree.
				return PARTITION_INDEX_CACHED_RESPONSE_FILE_DATA;
			}
		}

		/// <summary>
		///		The temporary directory used to store the flag file
		/// </summary>
		public static string SystemDateTimeAdjustedFileDirectory
		{
			get
			{
				return PATH_TMP;
			}
		}

		/// <summary>
		///		File name used to store the flag indicating the access response has been accessed
		/// </summary>
		public static string SystemDateTimeAdjustedFileName
		{
			get
			{
				return FILENAME_SYSTEM_DATETIME_ADJUSTED;
			}
		}

		/// <summary>
		///		Path to the file used to indicate an access respose has ridden through a system time change
		/// </summary>
		public static string SystemDateTimeAdjustedFilePath
		{
			get
			{
				// Path.Combine inserts the separator, giving "/tmp/" followed by the flag file
				// name. The file lives in the temporary directory.
				return Path.Combine(PATH_TMP, FILENAME_SYSTEM_DATETIME_ADJUSTED);
			}
		}
	}
}
