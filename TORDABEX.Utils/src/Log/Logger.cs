using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Repository;
using System.Reflection;

namespace TORDABEX.Utils
{
  /// <summary>
  /// Class used for logging and tracing.
  /// How to use:
  /// 
  /// IQ: To who wants to enable event viewver logging, it's compermised to use this class from an Winforms application.
  ///     On Vista or above, you need to run the application as admin.
  ///     On XP or below, you need to create an EventLog Log (as mentioned in top) before you can write into it.
  /// 
  /// In the project:
  /// 1. Create events:
  /// For event viewver just copy-paste this into the class:
  /// ***********
  /// 
  /// 
  ///    public const string WHERE = "BOBO";
  ///    public const string EVENT_LOG_NAME = "BOBO";
  /// 
  /// 
  /// ***********
  /// For text file you need to zip the "SparksConfig.xml" from this project and paste it in the project.
  /// Then paste this into the class:
  /// ***********
  /// 
  /// 
  ///    static Logger()
  ///    {
  ///      FileInfo configFile = new FileInfo("Log/SparksConfig.xml");
  ///      Logger.InitializeLog4Net(Assembly.GetExecutingAssembly(),configFile);
  ///    }
  /// 
  /// 
  /// ***********
  /// 2. Use the log:
  /// Paste this code into the class:
  /// ***********
  /// 
  ///       private static ILog GetLogger()
  ///       {
  ///         return LogManager.GetLogger(Assembly.GetExecutingAssembly().GetName().Name);
  ///       }
  /// 
  /// 
  /// ***********
  /// 
  /// 3. Use the log:
  ///    Now you can write calls like this.
  ///    ***********
  ///    
  ///    
  ///    GetLogger().Debug("string");
  ///
  ///  log4net also has methods called
  ///  Fatal(obj)
  ///  Warn(obj)
  ///  
  ///  
  ///  ***********
  ///    
  /// </summary>
  public class Logger
  {
    #region Properties

    /// <summary>
    /// These caches are plain Dictionaries, so each check and add on them is done under a lock on
    /// the Dictionary itself: several threads may use a new source at once.
    /// </summary>
    private static readonly Dictionary<string, EventLog> _eventLogs = new Dictionary<string, EventLog>();
    private static readonly Dictionary<string, ILog> _log4netLogs = new Dictionary<string, ILog>();

    //Log-Settings
    private static bool _logInMilestone = true;
    public const string WHERE = "Nodecom";
    private static Action<bool,string,string> _milestonLogMethod;
    public const string EVENT_LOG_NAME = "Nodecom";
    private static bool _logInEventViewver = false;

    /// <summary>
    /// Passing a null method while enableLog is true makes LogInfo, LogError and LogFatal log an
    /// "isn't initialized" exception each time they are called.
    /// </summary>
    public static void LogInMilestone(bool enableLog, Action<bool,string,string> milestoneLogMethod)
    {
      _logInMilestone = enableLog;
      _milestonLogMethod = milestoneLogMethod;
    }

    /// <summary>
    /// Gets/Sets if the log should be logged in the event ViewVer.
    /// Should be username for console apps
    /// And admin/founder for winForms apps
    /// </summary>
    public static bool LogInEventViewer
    {
      get => _logInEventViewver;
      set => _logInEventViewver = value;
    }

    private Logger() { }

    private const int MAX_CHARACTERS_ALLOWED_IN_EVENTLOG = 32765;
    #endregion

    #region Methods
    /// <summary>
    /// Should be called before you perform any call to Logger, with a log4net configFile supplied.
    /// </summary>
    /// <param name="configFile"></param>
    public static void InitializeLog4Net(Assembly assembly, FileInfo configFile)
    {
      InitializeLog4Net(assembly, configFile, new string[] { });
    }

    /// <summary>
    /// Should be called before you perform any call to Logger, with a log4net configFile supplied.
    /// </summary>
    /// <param name="configFile"></param>
    public static void InitializeLog4Net(Assembly assembly, FileInfo configFile, Type[] types)
    {
      // ConfigureAndWatch reloads the configuration whenever configFile changes on disk. Calling
      // it again replaces the watched file for this repository.
      XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(assembly), configFile);
      foreach (Type type in types)
      {
        ILog log = LogManager.GetLogger(type);
        // A repeated name keeps the first logger that was added, so calling initialization more
        // than once does not throw on duplicate keys.
        lock (_log4netLogs)
        {
          if (!_log4netLogs.ContainsKey(type.Name))
          {
            _log4netLogs.Add(type.Name, log);
          }
        }
      }
    }

    /// <summary>
    /// Should be called before you perform any call to Logger, with a log4net configFile supplied.
    /// </summary>
    /// <param name="configFile"></param>
    public static void InitializeLog4Net(Assembly assembly, FileInfo configFile, string[] names)
    {
      ILoggerRepository rep = LogManager.GetRepository(assembly);
      XmlConfigurator.ConfigureAndWatch(rep, configFile);
      foreach (string name in names)
      {
        // These loggers are fetched from the repository of the supplied assembly. Loggers created
        // later by GetLog4netLogger(Type) come from the type's own repository instead.
        ILog log = LogManager.GetLogger(rep.Name, name);
        lock (_log4netLogs)
          if (!_log4netLogs.ContainsKey(name))
            _log4netLogs.Add(name, log);
      }
    }

    /// <summary>
    /// Gets the EventLog.
    /// If the eventlog is already used it takes it,
    /// otherwise it is created
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    private static EventLog GetEventLog(Type source)
    {
      // Event logs are cached by the type's short Name. Two types with the same name in different
      // namespaces therefore share one source and one EventLog.
      lock (_eventLogs)
      {
        if (_eventLogs.ContainsKey(source.Name))
        {
          return _eventLogs[source.Name];
        }
        // CreateEventSource registers the source under the WHERE log. Checking and creating a source
        // can need administrator rights, and a failure here surfaces to the caller's catch block.
        if (!EventLog.SourceExists(source.Name))
        {
          EventLog.CreateEventSource(source.Name, WHERE);
        }
        EventLog log = new EventLog();
        log.Source = source.Name;
        log.Log = WHERE;
        _eventLogs.Add(source.Name, log);
        return log;
      }
    }

    /// <summary>
    /// Gets the Log4Net Logger.
    /// If the logger is already used it takes it,
    /// otherwise it is created
    /// </summary>
    /// <param name="type">The type that is used as a ILog name.</param>
    /// <returns>ILog</returns>
    private static ILog GetLog4netLogger(Type type)
    {
      // Loggers are cached by the type's short Name. A name that was already registered by
      // InitializeLog4Net is reused even if it belongs to a different type or repository.
      lock (_log4netLogs)
      {
        if (!_log4netLogs.ContainsKey(type.Name))
        {
          ILog log = LogManager.GetLogger(type);
          _log4netLogs.Add(type.Name, log);
        }
        return _log4netLogs[type.Name];
      }
    }

    /// <summary>
    /// Creates a string of all exception messages recursivly
    /// </summary>
    /// <param name="ex"></param>
    /// <returns></returns>
    private static string GetExceptionsMessages(Exception ex, bool withStackTrace = true)
    {
      if (ex == null)
        return "";
      string mess = "Exception: " + ex.Message + "\n";
      if (withStackTrace)
      {
        // StackTrace is null for an exception that was created but never thrown. One example is
        // the "isn't initialized" exceptions built in this class.
        if (ex.StackTrace == null)
          mess += "Stacktrace is null\n";
        else
          mess += "Stacktrace: \n<<\n" + ex.StackTrace + "\n>>\n";
      }
      // Inner exceptions are appended after the outer one, so the outermost message comes first.
      // The recursion ends at a null inner exception, which adds the empty string.
      mess += GetExceptionsMessages(ex.InnerException, withStackTrace);
      return mess;
    }
    #endregion

    #region Logging
    /// <summary>
    /// Log a debug entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="message"></param>
    public static void LogDebug(Type source, string message)
    {
      try
      {
        GetLog4netLogger(source).Debug(message);
      }
      catch (Exception ex)
      {
        LogException(typeof(Logger), $"Error in LogDebug(source={source},message{message})", ex);
      }
    }

    /// <summary>
    /// Log a warning entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="message"></param>
    public static void LogWarning(Type source, string message)
    {
      try
      {
        GetLog4netLogger(source).Warn(message);
      }
      catch (Exception ex)
      {
        LogException(typeof(Logger), $"Error in LogWarning(source={source},message{message})", ex);
      }
    }

    /// <summary>
    /// Log an info entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="message"></param>
    public static void LogInfo(Type source, string message)
    {

      //Log in Milestone log
      if (_logInMilestone)
      {
        try
        {
          if (_milestonLogMethod == null)
          {
            // The warning goes through LogException, which checks for a null callback itself.
            // Because of that, this call cannot come back here.
            LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"), true);
          }
          else
          {
            // The first argument tells the callback whether the entry is an error. Info entries
            // pass false; error, fatal and exception entries pass true.
            _milestonLogMethod(false, WHERE, source.ToString() + " - " + message);
          }

        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogInfo(source={source},message{message})", ex);
        }
      }



      //Log in text file-log.
      try
      {
        GetLog4netLogger(source).Info(message);
      }
      catch (Exception ex)
      {
        LogException(typeof(Logger), $"Error in LogInfo(source={source},message{message})", ex);
      }


      //Log in event viewver
      if (_logInEventViewver)
      {
        try
        {
          // The loop runs message.Length / MAX + 1 times, so a length that is an exact multiple of
          // the limit also gets a trailing empty part. For example, a length of 65530 gives 3
          // parts, the last one empty.
          for (int i = 0; i < message.Length / MAX_CHARACTERS_ALLOWED_IN_EVENTLOG + 1; i++)
          {
            // Each part starts at i * 32765 and takes at most 32765 characters. A 70000-character
            // message gives 70000 / 32765 + 1 = 3 parts, of 32765, 32765 and 4470 characters. An
            // empty message still gives one empty part.
            string messagepart = message.Substring(i * MAX_CHARACTERS_ALLOWED_IN_EVENTLOG, Math.Min(MAX_CHARACTERS_ALLOWED_IN_EVENTLOG, message.Length - i * MAX_CHARACTERS_ALLOWED_IN_EVENTLOG));
            GetEventLog(source).WriteEntry(messagepart, EventLogEntryType.Information);
          }
        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogInfo(source={source},message{message})", ex);
        }
      }
    }

    /// <summary>
    /// Log an error entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="message"></param>
    public static void LogError(Type source, string message)
    {

      //Log in Milestone log
      if (_logInMilestone)
      {
        try
        {
          if (_milestonLogMethod == null)
            LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"), true);
          else
          {
            _milestonLogMethod(true, WHERE, source.ToString() + " - " + message);
          }
        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogError(source={source},message{message})", ex);
        }
      }

      //Log in text file-log
      try
      {
        GetLog4netLogger(source).Error(message);
      }
      catch (Exception ex)
      {
        LogException(typeof(Logger), $"Error in LogError(source={source},message{message})", ex);
      }

      //Log in event viewver
      if (_logInEventViewver)
      {
        try
        {
          // Unlike LogInfo, this writes the message in one piece. A message longer than the event
          // log limit makes WriteEntry throw, and that failure goes to LogException.
          GetEventLog(source).WriteEntry(message, EventLogEntryType.Error);
        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogError(source={source},message{message})", ex);
        }
      }
    }

    /// <summary>
    /// Log an exception entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="ex"></param>
    public static void LogException(Type source, Exception ex, bool withStackTrace = true)
    {
      string message = GetExceptionsMessages(ex, withStackTrace);
      LogException(source, message, ex);
    }


    /// <summary>
    /// This overload never logs a failure of its own; every channel swallows its exceptions. The
    /// other logging methods call back into this one on failure, so reporting a failure from here
    /// could recurse without end.
    /// </summary>
    public static void LogException(Type source, string message, Exception ex)
    {

      //Log in Milestone log
      if (_logInMilestone)
      {
        try
        {
          // This only skips the callback when it is unset and never reports that it is missing.
          // Reporting here would call LogException again and repeat for every message.
          if (_milestonLogMethod != null)
          {
            _milestonLogMethod(true, WHERE, source.ToString() + " - " + message);
          }
        }
        catch (Exception) { }
      }


      //Log in text file-log
      try
      {
        // Exceptions are written at Fatal level, and the exception object is passed along so
        // log4net can render it too.
        GetLog4netLogger(source).Fatal(message, ex);
      }
      catch (Exception) { }

      //Log in event viewver
      if (_logInEventViewver)
      {
        try
        {
          GetEventLog(source).WriteEntry(message, EventLogEntryType.Error);
        }
        catch (Exception) { }
      }
    }

    /// <summary>
    /// Log a fatal entry in the log4Net type logger
    /// </summary>
    /// <param name="source"></param>
    /// <param name="message"></param>
    public static void LogFatal(Type source, string message)
    {
      
      //Log in Milestone log
      if (_logInMilestone)
      {
        try
        {
          if (_milestonLogMethod == null)
          {
            LogException(typeof(Logger), new Exception("Can't log into Milestone, it isn't initialized"), true);
          }
          else
          {
            _milestonLogMethod(true, WHERE, source.ToString() + " - FATAL - " + message);
          }
        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogFatal(source={source},message{message})", ex);
        }
      }
 

      //Log in text file-log
      try
      {
        GetLog4netLogger(source).Fatal(message);
      }
      catch (Exception ex)
      {
        LogException(typeof(Logger), $"Error in LogFatal(source={source},message{message})", ex);
      }

      //Log in event viewver
      if (_logInEventViewver)
      {
        try
        {
          // The "FATAL - " prefix marks these entries apart from LogError entries, which share
          // EventLogEntryType.Error.
          GetEventLog(source).WriteEntry("FATAL - " + message, EventLogEntryType.Error); ;
        }
        catch (Exception ex)
        {
          LogException(typeof(Logger), $"Error in LogFatal(source={source},message{message})", ex);
        }
      }
    }
    #endregion
  }
}
