using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Configuration
{
	/// <summary>
	/// The interface definition of the instrument json configuration
	/// </summary>
	public interface IJsonConfigurationManager
	{
		bool Deserialize(System.IO.Stream stream);
		object this[string propertyName] { get; set; }
		bool Remove(string propertyName);
		byte[] Serialize();
	}
}
