/*
 * Writes timestamped messages to two lazily created log files, assistant.log and openGL.log, in a
 * folder under local application data named by Engine.Globals.Company. Nothing is written until
 * Verbose is set on that instance. The static Append always goes to the assistant log.
 */
using System;
using System.IO;

namespace uCoreServices.Logger;

public class Logger
{
    private static Logger _instance;
    private static Logger _openGL;
    
    private string _logPath;
    public  bool   Verbose = false;
    
    private Object _syncRoot = new Object();

    private Logger(string acLogPath, string loc)
    {
        _logPath = acLogPath;
        DirectoryInfo fi = new DirectoryInfo(loc);
        if (!fi.Exists) fi.Create();
        
        // Creating a logger appends a newline, which separates each run's entries in the file.
        File.AppendAllText(_logPath, Environment.NewLine);
    }

    public static Logger Instance
    {
        get
        {
            if (_instance == null)
            {
                string loc = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{Engine.Globals.Company}";

                _instance = new Logger($"{loc}\\assistant.log", loc);
            }
            return _instance;
        }
    }

    public static Logger OpenGL
    {
        get
        {
            if (_openGL == null)
            {
                string loc = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\\{Engine.Globals.Company}";

                _openGL = new Logger($"{loc}\\openGL.log", loc);
            }

            return _openGL;
        }
    }

    public string Filename => _logPath;

    public static void Append(string Message)
    {
        // The hh format is 12-hour with no AM/PM, so 14:05:09 logs as [02:05:09], and no newline
        // is added after the message.
        if (Instance.Verbose)
            lock (Instance._syncRoot)
                File.AppendAllText(Instance._logPath, string.Format("[{0}] {1}", DateTime.Now.ToString("hh:mm:ss"), Message));
    }

    public void Log(string Message)
    {
        // Uses the same format as Append, with writes serialized by this instance's own lock.
        if (Verbose)
            lock (_syncRoot)
                File.AppendAllText(_logPath, string.Format("[{0}] {1}", DateTime.Now.ToString("hh:mm:ss"), Message));
    }
}
