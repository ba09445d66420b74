using System.Xml.Serialization;

// Contained and selection info of the pointer to the xml element
// this is very peculiar to this specific application... not a commom purpose class!
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    /// <summary>
    /// Every constructor leaves XNameSpace null, so set it through the property. Attribute fields
    /// that are not passed in stay null.
    /// </summary>
    public class XElementSelect
    {
        public string XNameSpace { get; set; }

        public string XElementName { get; set; }

        public string XAttrName { get; set; }

        public string XAttrValue { get; set; }

        public XElementSelect(string xElementName)
        {
            this.XNameSpace = null;
            this.XElementName = xElementName;
            this.XAttrName = null;
            this.XAttrValue = null;
        }

        public XElementSelect(string xElementName, string xAttrName)
        {
            this.XNameSpace = null;
            this.XElementName = xElementName;
            this.XAttrName = xAttrName;
            this.XAttrValue = null;
        }

        public XElementSelect(string xElementName, string xAttrNAme, string xAttrValue)
        {
            this.XNameSpace = null;
            this.XElementName = xElementName;
            this.XAttrName = xAttrNAme;
            this.XAttrValue = xAttrValue;
        }
    }
}
