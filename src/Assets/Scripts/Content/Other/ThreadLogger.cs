/*
 * Collects log messages with a level in a list and later prints them through Unity's Debug. The
 * parameterless Log prints them in order, each prefixed with the thread name, then empties the
 * list. Printing is only allowed on the thread stored as the main thread.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ThreadLogger
{
    /// <summary>
    /// Captured when the static fields are initialized, on whichever thread first uses
    /// ThreadLogger; the check in Log() compares against it.
    /// </summary>
    private static System.Threading.Thread mainThread = System.Threading.Thread.CurrentThread;
    private string threadName = "Thread";
    private List<ThreadLoggerMsg> logs = new List<ThreadLoggerMsg>();

    public string ThreadName
    {
        set
        {
            threadName = value;
        }
    }

    public void Log(string text)
    {
        logs.Add(new ThreadLoggerMsg(text, LogType.Normal));
    }

    public void LogWarning(string text)
    {
        logs.Add(new ThreadLoggerMsg(text, LogType.Warning));
    }

    public void LogError(string text)
    {
        logs.Add(new ThreadLoggerMsg(text, LogType.Error));
    }

    public void Log()
    {
        // A call from any other thread logs an error and keeps the stored messages for a later
        // call.
        if (Thread.CurrentThread != mainThread)
        {
            Debug.LogError("Log() can be called only from the main thread");
            return;
        }

        foreach (var msg in logs)
        {
            msg.Log(threadName);
        }

        // The list is emptied after printing, so each message is printed once.
        Clear();
    }

    private void Clear()
    {
        logs.Clear();
    }

    private class ThreadLoggerMsg
    {
        private string msg;
        private LogType type;

        public ThreadLoggerMsg(string msg, LogType type)
        {
            this.msg = msg;
            this.type = type;
        }

        public void Log(string threadName)
        {
            // For example, thread name "Gen" and text "done" print as "Gen: done".
            string msg = threadName + ": " + this.msg;

            switch (type)
            {
                case LogType.Normal:
                    Debug.Log(msg);
                    break;

                case LogType.Warning:
                    Debug.LogWarning(msg);
                    break;

                case LogType.Error:
                    Debug.LogError(msg);
                    break;
            }
        }
    }

    private enum LogType
    {
        Normal,
        Warning,
        Error
    }
}
