// log4net reads the log4net section of the application configuration file when Program obtains
// its first logger, after the product id that the file appender's name uses is set.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
