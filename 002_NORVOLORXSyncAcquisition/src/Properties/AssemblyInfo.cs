using System.Runtime.CompilerServices;

// The internal constructors are the tests' way in, behind the licence check.
[assembly: InternalsVisibleTo("NORVOLOR.XSyncAcquisition.Tests")]

// Logging is configured from the host program's configuration file.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
