using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using System.IO;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.SysLogLibrary
{
    public static class LogLog4NetFileAppenderCtl
    {
        //used to change  appender name dynamically in the log4net.config
        // Note you can only do this before the appenders are actually in use in the Log system from XML
        // after that you will get a lot of FileAppender error exceptions due to synchronization issues of access
        public static void FileAppenderNameChange(string logFileName, string appenderName)
        {
            IAppender[] appenders = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.ToArray();

            foreach (IAppender appender in appenders)
            {
                if (appender.Name == appenderName)
                {
                    FileAppender fileAppender = (FileAppender)appender;
                    fileAppender.File = logFileName.ToString();
                    fileAppender.ActivateOptions();
                    return;
                }
            }
        }
    }
}
