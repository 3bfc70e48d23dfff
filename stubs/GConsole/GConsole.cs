// Stand-in for GConsole (the in-game developer console): commands registered with AddCommand; a typed line is split
// into the command name and the rest (its argument), the command's handler runs with the argument and its answer is
// returned; an exception thrown by the handler is logged and the console goes on. The console window is not drawn;
// isOpen says whether it would be open.
using System;
using System.Collections.Generic;

public static class GConsole
{
	private class Command
	{
		public string description;
		public Func<string, string> handler;
	}

	private static readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

	public static bool isOpen;

	public static void AddCommand(string name, string description, Func<string, string> handler)
	{
		commands[name] = new Command { description = description, handler = handler };
	}

	// Stand-in-only: runs one typed line ("command arg1 arg2 ...") and returns the command's answer (null when it threw).
	public static string Eval(string line)
	{
		line = (line ?? "").Trim();
		if (line.Length == 0) return "";
		int space = line.IndexOf(' ');
		string name = space < 0 ? line : line.Substring(0, space);
		string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
		if (!commands.TryGetValue(name, out var command))
			return "Unknown command: " + name;
		try
		{
			return command.handler(arg);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
			return null;
		}
	}
}

namespace Console
{
	// The game also names the console as Console.GConsole (from its own namespace Console): the same console.
	public static class GConsole
	{
		public static void AddCommand(string name, string description, Func<string, string> handler)
			=> global::GConsole.AddCommand(name, description, handler);
	}
}
