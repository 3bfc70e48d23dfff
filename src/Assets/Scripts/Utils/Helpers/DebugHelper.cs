/*
 * Wraps Unity's Debug.Log: Log passes the message on unchanged, while Colorise and the named
 * colour helpers wrap it in a rich-text color tag, and the named helpers can also add details.
 */
using UnityEngine;

// Coloured messages of the log (rich text, as Unity's console shows it)
public static class DebugHelper
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void Colorise(object message, string color = "cyan")
    {
        Debug.Log("<color=" + color + ">" + message + "</color>");
    }

    public static void Red(object message, object details = null) => Colored("red", message, details);
    public static void Green(object message, object details = null) => Colored("lime", message, details);
    public static void Yellow(object message, object details = null) => Colored("yellow", message, details);
    public static void Orange(object message, object details = null) => Colored("orange", message, details);
    public static void Cyan(object message, object details = null) => Colored("cyan", message, details);

    static void Colored(string color, object message, object details)
    {
        string text = "<color=" + color + ">" + message + "</color>";
        // Details go after the closing tag, so they are not coloured; Red("Hit", 3) logs
        // "<color=red>Hit</color> [3]", and null details add nothing.
        if (details != null) text += " [" + details + "]";
        Debug.Log(text);
    }
}
