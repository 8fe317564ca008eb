using System;
using System.Collections;
using System.Text;
using Evberen.XO.Utility.Commands.BatchCommands;

namespace Evberen.XO.Utility.CommandLine
{
    /// <summary>
    /// Class CommandLineManager
    /// </summary>
    public class CommandLineManager
    {
        private CommandLineParser argParser;
        private ArrayList commands = new ArrayList();

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CommandLineManager(CommandLineParser argParser)
        {
            this.argParser = argParser;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a command for using the Command Line
        /// </summary>
        /// <param name="command">IBatchCommand to add to the list for the command line</param>
        public void AddCommand(IBatchCommand command)
        {
            // The command with the most argument names is moved to the front. It is compared only
            // with the current first entry, so the rest stay in insertion order rather than being
            // fully sorted.
            if (commands.Count > 0)
            {
                IBatchCommand firstCommand = (IBatchCommand)commands[0];
                // A command without argument names (null) counts as having none.
                int argumentCount = command.ArgumentNames == null ? 0 : command.ArgumentNames.Length;
                int firstArgumentCount = firstCommand.ArgumentNames == null ? 0 : firstCommand.ArgumentNames.Length;
                if (argumentCount > firstArgumentCount)
                {
                    commands.Insert(0, command);
                    return;
                }
            }

            commands.Add(command);
        }

        /// <summary>
        /// Add IBatchCommand commands for using the Command Line
        /// </summary>
        /// <param name="commands">IBatchCommand[] to add to the list for the command line</param>
        public void AddCommandRange(IBatchCommand[] commands)
        {
            foreach (IBatchCommand command in commands)
            {
                AddCommand(command);
            }
        }

        /// <summary>
        /// Execute the registered IBatchCommands from the Command Line
        /// </summary>
        public void Execute()
        {
            // Help switches take priority over every registered command.
            if (argParser.Exists("?") || argParser.Exists("help"))
            {
                ShowHelp();
                return;
            }

            // Only the first command whose name appears on the command line runs. The order built
            // by AddCommand decides which one that is.
            foreach (IBatchCommand command in commands)
            {
                if (Execute(command))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Return the registered IBatchCommands as a string
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Layout per command: name, optional description, blank line, optional command-line
            // description, blank line.
            StringBuilder helpResult = new StringBuilder();
            foreach (IBatchCommand command in commands)
            {
                helpResult.Append(command.Name);
                helpResult.Append("\r\n");

                if (command.Description != null)
                {
                    helpResult.Append(command.Description);
                    helpResult.Append("\r\n");
                }
                helpResult.Append("\r\n");

                if (command.CommandLineDescription != null)
                {
                    helpResult.Append(command.CommandLineDescription);
                    helpResult.Append("\r\n");
                }
                helpResult.Append("\r\n");
            }
            return helpResult.ToString();
        }

        /// <summary>
        /// Write the registered IBatchCommands to the Console
        /// </summary>
        public void ShowHelp()
        {
            WriteCommandsToConsole();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Execute a registered IBatchCommand from the Command Line
        /// </summary>
        /// <param name="command">IBatchCommand</param>
        /// <returns>bool</returns>
        private bool Execute(IBatchCommand command)
        {
            // Parser lookups ignore case, so "-Export" and "-export" both select the command.
            if (!argParser.Exists(command.Name))
            {
                return false;
            }

            if (command.ArgumentNames == null)
            {
                command.Execute(null);
                return true;
            }

            // Arguments keep the positions of ArgumentNames. A switch that was not given leaves
            // null in its slot, and one given without a value yields an empty string.
            string[] arguments = new string[command.ArgumentNames.Length];
            for (int count = 0; count < command.ArgumentNames.Length; count++)
            {
                string variable = command.ArgumentNames[count];
                if (argParser.Exists(variable))
                {
                    arguments[count] = argParser[variable].Value;
                }
            }

            command.Execute(arguments);
            return true;
        }

        /// <summary>
        /// Writes the registered IBatchCommands to the Console
        /// </summary>
        private void WriteCommandsToConsole()
        {
            Console.Write(this.ToString());
        }

        #endregion
    }
}
