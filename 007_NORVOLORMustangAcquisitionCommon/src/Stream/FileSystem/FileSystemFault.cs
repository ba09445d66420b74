/*
 * Empty data contract type in the file system contract namespace; it carries no fields.
 */
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Stream.FileSystem
{
	[DataContract(Namespace="http://contracts.example/saturn/common/filesystem", Name="FileSystemFault")]
	public class FileSystemFault
	{
		public FileSystemFault() {
		}
	}
}
