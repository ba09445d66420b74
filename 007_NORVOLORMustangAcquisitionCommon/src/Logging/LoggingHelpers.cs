/*
 * Builds log4net loggers and rolling file appenders in code, and runs delegates with any exception
 * logged. The three-argument CreateLogger chains the other helpers: it makes a logger at the
 * root's level, builds a pattern layout, attaches a size-rolling file appender, and returns the
 * logger wrapped as ILog.
 */
namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Logging
{
  using System;
  using System.Reflection;
  using log4net;
  using log4net.Appender;
  using log4net.Core;
  using log4net.Layout;
  using log4net.Repository;
  using log4net.Repository.Hierarchy;

  public static class LoggingHelpers
  {
    private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    public static Logger CreateLogger(string loggerName)
    {
      ILoggerRepository baseRepository = LogManager.GetRepository();
      // The cast throws InvalidCastException if the default repository is not a log4net Hierarchy.
      Hierarchy hierarchy = (Hierarchy)baseRepository;
      Logger logger = hierarchy.LoggerFactory.CreateLogger(baseRepository, loggerName);
      logger.Hierarchy = hierarchy;
      // The level is copied once from the root. Later changes to the root's level do not reach
      // this logger.
      logger.Level = hierarchy.Root.Level;
      return logger;
    }

    public static ILog CreateLogger(string loggerName, string conversionPattern, string appenderFilePath)
    {
      Logger logger = CreateLogger(loggerName);
      PatternLayout patternLayout = CreatePatternLayout(conversionPattern);
      RollingFileAppender rollingFileAppender = CreateRollingFileAppender(appenderFilePath, patternLayout);
      logger.AddAppender(rollingFileAppender);
      // Marks the repository as configured so log4net treats it as set up without a configuration
      // file.
      logger.Repository.Configured = true;
      return new LogImpl(logger);
    }

    public static PatternLayout CreatePatternLayout(string conversionPattern)
    {
      PatternLayout patternLayout = new PatternLayout();
      patternLayout.ConversionPattern = conversionPattern;
      patternLayout.ActivateOptions();
      return patternLayout;
    }

    public static RollingFileAppender CreateRollingFileAppender(
      bool appendToFile,
      string filePath, 
      ILayout patternLayout,
      int maxSizeRollBackups,
      string maximumFileSize,
      RollingFileAppender.RollingMode rollingMode)
    {
      RollingFileAppender appender = new RollingFileAppender();
      appender.AppendToFile = appendToFile;
      appender.File = filePath;
      appender.Layout = patternLayout;
      appender.MaxSizeRollBackups = maxSizeRollBackups;
      appender.MaximumFileSize = maximumFileSize;
      appender.RollingStyle = rollingMode;
      // With a static name, the file at filePath stays the active log, and rolled copies take
      // numbered names.
      appender.StaticLogFileName = true;
      // Settings such as File and Layout take effect only after ActivateOptions.
      appender.ActivateOptions();
      return appender;
    }

    public static RollingFileAppender CreateRollingFileAppender(string filePath, ILayout patternLayout)
    {
      // These defaults overwrite the file on start, roll at 1MB and keep up to 10 backups.
      return CreateRollingFileAppender(appendToFile: false, filePath: filePath, patternLayout: patternLayout, maxSizeRollBackups: 10, maximumFileSize: "1MB", rollingMode: RollingFileAppender.RollingMode.Size);
    }

    public static void WrappedAction(Action action, bool rethrowException)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        Log.Error("Exception caught by WrappedAction:", e);

        if (rethrowException)
        {
          // A bare throw keeps the original stack trace after logging.
          throw;
        }
      }
    }

    public static T WrappedFunc<T>(Func<T> func, bool rethrowException)
    {
      try
      {
        return func();
      }
      catch (Exception e)
      {
        Log.Error("Exception caught by WrappedFunc:", e);

        if (rethrowException)
        {
          throw;
        }

        // A swallowed failure yields default(T), such as 0 for int or null for a reference type,
        // so the caller cannot tell it apart from a real result with that value.
        return default(T);
      }
    }
  }
}
