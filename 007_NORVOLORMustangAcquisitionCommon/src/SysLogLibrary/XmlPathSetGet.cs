/*
 * Reads or writes one attribute of an XML file found by a path of element steps. The constructor
 * loads the whole file into memory. The caller builds the search path step by step with
 * AddToSearchPath, or from a slash-separated string with XPathSearchPathSet. XPathGet or XPathSet
 * then turns the steps into an XPath expression and acts on the first matching element. XPathSet
 * saves the whole document back to the same file whenever it changes a value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using log4net;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public class XmlPathSetGet
    {
        public static readonly ILog LogConsole = LogManager.GetLogger("Console");

        /// <summary>
        /// Steps accumulate in call order and are never cleared, so each later call extends the
        /// same path; a different path needs a new instance.
        /// </summary>
        private readonly List<XElementSelect> searchPath;
        private readonly string xmlFileName;
        private readonly XmlDocument xmlDoc;
        /// <summary>
        /// Put before every step when a namespace was given, and must match the prefix x registered
        /// in the second constructor.
        /// </summary>
        private static string nameSpaceId = "x:";
        private readonly XmlNamespaceManager nameSpaceManager;

        public XmlPathSetGet(string xmlFileName)
        {
            this.xmlFileName = xmlFileName;

            this.xmlDoc = new XmlDocument();
            // Load reads the file now, so a missing or malformed file throws from the constructor,
            // and later changes to the file on disk are not seen.
            this.xmlDoc.Load(this.xmlFileName);

            this.searchPath = new List<XElementSelect>();
        }

        public XmlPathSetGet(string xmlFileName, string xmlns)
        {
            this.xmlFileName = xmlFileName;

            this.xmlDoc = new XmlDocument();
            this.xmlDoc.Load(this.xmlFileName);

            this.nameSpaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            this.nameSpaceManager.AddNamespace("x", xmlns);

            this.searchPath = new List<XElementSelect>();
        }

        public void AddToSearchPath(string p1)
        {
            XElementSelect xElementSelect = new XElementSelect(p1);
            this.searchPath.Add(xElementSelect);
        }

        public void AddToSearchPath(string p1, string p2)
        {
            XElementSelect xElementSelect = new XElementSelect(p1, p2);
            this.searchPath.Add(xElementSelect);
        }

        public void AddToSearchPath(string p1, string p2, string p3)
        {
            XElementSelect xElementSelect = new XElementSelect(p1, p2, p3);
            this.searchPath.Add(xElementSelect);
        }

        public void XPathSearchPathSet(string path)
        {
            LogConsole.DebugFormat(CultureInfo.InvariantCulture, "Main search: {0}", path);

            foreach (string pathEl in path.Split("/".ToCharArray()))
            {
                // Splitting on '[', '=' and ']' turns Item[id=5] into Item, id, 5 and a trailing
                // empty string, so the step gets attribute id and value 5. A plain segment such as
                // Root gives a step with null attribute name and value.
                string[] splitEl = pathEl.Split("[=]".ToCharArray());
                LogConsole.DebugFormat(CultureInfo.InvariantCulture, "XPathSearchPathSet: {0}, split in {1} - {2} - {3}", pathEl, splitEl[0], splitEl.Length > 1 ? splitEl[1] : string.Empty, splitEl.Length > 2 ? splitEl[2] : string.Empty);

                AddToSearchPath(splitEl[0], (splitEl.Length > 1) ? splitEl[1] : null, (splitEl.Length > 2) ? splitEl[2] : null);
            }
        }

        public string XPathGet(string xAttrName) //result is the xmlattr value.
        {
            return XPathSet(xAttrName, null);
        }

        public string XPathSet(string xAttrName, string xAttrValue) //result is the xmlattr value.
        {
            StringBuilder xPath = new StringBuilder("/");

            foreach (XElementSelect el in this.searchPath)
            {
                LogConsole.DebugFormat(CultureInfo.InvariantCulture, "creating xPath: {0} - {1} - {2}", el.XElementName, el.XAttrName, el.XAttrValue, xAttrName);

                // Each step appends /name after the initial slash, so steps Root and Item with
                // id=5 give //Root/Item[@id='5'], or //x:Root/x:Item[@id='5'] with a namespace;
                // the leading // lets the first element match at any depth.
                xPath.AppendFormat("/{0}{1}", nameSpaceManager == null ? string.Empty : nameSpaceId, el.XElementName);
                // The predicate is added only when an attribute name and a non-empty value are
                // both given; otherwise the step matches any element of that name.
                if (el.XAttrName != null && !string.IsNullOrEmpty(el.XAttrValue))
                {
                    xPath.AppendFormat("[@{0}='{1}']", el.XAttrName, el.XAttrValue);

                }
            }

            LogConsole.DebugFormat("Searching for {0}", xPath.ToString());

            // Only the first matching node is used, because every path through the loop body
            // returns.
            foreach (XmlNode personNode in xmlDoc.SelectNodes(xPath.ToString(), nameSpaceManager))
            {
                LogConsole.DebugFormat("Current element {0}", (personNode as XmlElement).Name);

                try
                {
                    // GetAttributeNode gives null when the element lacks the attribute; the next
                    // line then throws NullReferenceException, which the first catch turns into a
                    // null result.
                    XmlAttribute personAttribute = (personNode as XmlElement).GetAttributeNode(xAttrName);

                    LogConsole.DebugFormat("attr {0} {1}", personAttribute.Name, personAttribute.Value);

                    // A null value means read only, which is how XPathGet calls this; any other
                    // value, an empty string included, is written and the file saved before the
                    // new value is returned.
                    if (xAttrValue != null)
                    {
                        personAttribute.Value = xAttrValue;
                        xmlDoc.Save(xmlFileName);
                    }

                    return personAttribute.Value;
                }
                catch (NullReferenceException)
                {
                    LogConsole.Debug("Exception caught");
                    return null;
                }
                catch
                {
                    LogConsole.Debug("Unexpected Exception!");
                    throw;
                }
            }

            // Reached when no node matches the path.
            return null;
        }
    }
}
