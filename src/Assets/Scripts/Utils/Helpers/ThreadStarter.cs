using System;
using System.Threading;
using UnityEngine;

public static class ThreadStarter
{
    // Runs the work in a named background thread; an exception is logged (it would end the program otherwise)
    public static Thread StartThread(string name, Action work)
    {
        var thread = new Thread(() =>
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        });
        thread.Name = name;
        thread.IsBackground = true;
        thread.Start();
        return thread;
    }
}
