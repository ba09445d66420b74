using System;
using System.Runtime.Serialization;
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ebsd
{
    /// <summary>
    /// Pairs a handset display area id with the text to show in it.
    /// </summary>
    [Serializable]
    [DataContract (Name = "EbsdHandsetDisplayAreaInfo", Namespace = "http://contracts.example/saturn/common/ebsd")]
    public class EbsdHandsetDisplayAreaInfo
    {
        /// <summary>
        /// instantiate a new instance of the class
        /// </summary>
        /// <param name="identifier">unique id for this display area</param>
        /// <param name="data">string data to populate the display area with</param>
        public EbsdHandsetDisplayAreaInfo(string identifier, string data)
        {
            Identifier = identifier;
            Data = data;
        }

        /// <summary>
        /// the data to populate a particular display area
        /// </summary>
        [DataMember]
        public string Data { get; set; }

        /// <summary>
        /// unique id for a display area
        /// </summary>
        [DataMember]
        public string Identifier { get; private set; }

        /// <summary>
        /// override for tostring
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Identifier or Data appears as nothing after its label, because string
            // concatenation treats null as empty.
            return "Id: " + Identifier + ", Data: " + Data;
        }
    }
}
