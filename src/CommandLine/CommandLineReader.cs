/*
 * Keeps a private copy of the process arguments, loaded by the static constructor and replaceable
 * via Refresh, and looks up the values that follow a command given as one or more case-insensitive
 * words.
 */
using System;

namespace Evberen.XO.Utility.CommandLine
{
	public static class CommandLineReader
	{
        static CommandLineReader()
        {
            arguments = new string[0];
            Refresh(Environment.GetCommandLineArgs());            
        }

		public static void Refresh(string[] args)
		{
			// Because the array is copied, later changes to the caller's array do not affect
			// lookups.
			arguments = new string[args.Length];
			args.CopyTo(arguments, 0);
		}

		public static string GetValue(int index)
		{
			return arguments[index];
		}

        public static string GetValue(string command, string defaultValue)
        {
            return GetValues(command, 1, defaultValue)[0];
        }

		public static string[] GetValues(string command, int countValues, string defaultValue)
		{
			string[] retArg = new string[countValues];

			for (int i = 0; i < retArg.Length; i++)
			{
				retArg[i] = defaultValue;
			}

			// A command such as "-o/fast" must match two consecutive arguments, and the values
			// start after the last of them.
			string[] commands = command.Split(new char[] {'/'});
			int countCommands = commands.Length;

			for (int i = 0; i < arguments.Length; i++)
			{
				// Stops when no value could follow a match; with args [app, -o, x] and "-o", the
				// match is at i=1, posValue is 2 and the result is [x].
				if (i + countCommands >= arguments.Length)
				{
					return retArg;
				}

				int posValue = -1;
				bool foundAll = true;

				for (int j = 0; j < countCommands && foundAll != false; j++)
				{
					if (String.Compare(commands[j], arguments[i + j], true) != 0)
					{
						foundAll = false;
					}
					else
					{
						posValue = i + j + 1;
					}
				}

				if (foundAll && posValue >= 0 && posValue < arguments.Length)
				{
					// Values missing past the end keep defaultValue, and the first match wins.
					for (int j = 0; j < countValues && posValue + j < arguments.Length; j++)
					{
						retArg[j] = arguments[posValue + j];
					}

					return retArg;
				}
			}

			return retArg;
		}

		private static string[] arguments;
	}
}
