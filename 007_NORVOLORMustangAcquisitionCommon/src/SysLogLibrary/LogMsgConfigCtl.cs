/*
 * Serializable holder that describes one log configuration XML lookup: the file, namespace,
 * element path and attribute name, plus an optional value and two flags. The four-argument
 * constructor leaves XmlValue null, and the five-argument one sets it. Both start GetValueBack and
 * Last as false, so callers must set those flags afterwards.
 */
using System.Xml.Serialization;
using log4net.Appender;
using log4net;
using System;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    /// <summary>
    /// Serializable lets the BinaryFormatter that LogFormatter uses for socket traffic carry
    /// instances of this class.
    /// </summary>
    [Serializable]
    [DataContract(Name = "LogJournalRequests", Namespace = "http://vendor.example/saturn/common/sentinel")]
    public class LogMsgConfigCtl
    {
        public string XmlLogConfigFile { get; set; }

        public string XmlNameSpace { get; set; }

        public string XmlPathToElement { get; set; }

        public string XmlAttributeName { get; set; }

        public string XmlValue { get; set; }

        public bool GetValueBack { get; set; }

        public bool Last { get; set; }

        public LogMsgConfigCtl(string logConfigFile, string nameSpace, string xmlPath, string xmlSearchElement)
        {
            this.XmlLogConfigFile = logConfigFile;
            this.XmlNameSpace = nameSpace;
            this.XmlPathToElement = xmlPath;
            this.XmlAttributeName = xmlSearchElement;
            this.XmlValue = null;
            this.GetValueBack = false;
            this.Last = false;
        }

        public LogMsgConfigCtl(string logConfigFile, string nameSpace, string xmlPath, string xmlSearchElement, string xmlValue)
        {
            this.XmlLogConfigFile = logConfigFile;
            this.XmlNameSpace = nameSpace;
            this.XmlPathToElement = xmlPath;
            this.XmlValue = xmlValue;
            this.XmlAttributeName = xmlSearchElement;
            this.GetValueBack = false;
            this.Last = false;
        }
    }
}
