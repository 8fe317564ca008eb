/*
 * Process-wide registry of batch commands, keyed by lowercased name and reached only through the
 * lazily created Instance property. Registering a name that differs only in case replaces the
 * earlier command, and the name indexer lowercases its argument too, so lookups ignore case.
 * GetAll and GetCommands copy from the Hashtable, so their order is unspecified.
 */
using System;
using System.Collections;

namespace Evberen.XO.Utility.Commands.BatchCommands
{
    public class CommandCollection
    {
        private Hashtable commands = new Hashtable();
        private static CommandCollection instance;
        private static object SyncObject = new object();

        private CommandCollection()
        {
        }

        public void AddCommand(IBatchCommand command)
        {
            // Lowercasing makes "Export" and "export" the same key.
            string commandName = command.Name.ToLower();

            if (commands.ContainsKey(commandName))
            {
                commands[commandName] = command;
            }
            else
            {
                commands.Add(commandName, command);
            }
        }

        public IBatchCommand[] GetAll()
        {
            IBatchCommand[] result = new IBatchCommand[commands.Count];
            // Order follows the Hashtable and can differ from registration order.
            commands.Values.CopyTo(result, 0);

            return result;
        }

        /// <param name="category">Guid for a category</param>
        public IBatchCommand[] GetCommands(Guid category)
        {
            ArrayList filteredCommands = new ArrayList();

            foreach (IBatchCommand command in commands.Values)
            {
                // Compares each command's Category Guid with the requested one; no match gives an
                // empty array, not null.
                if (command.Category.Equals(category))
                {
                    filteredCommands.Add(command);
                }
            }

            return (IBatchCommand[])filteredCommands.ToArray(typeof(IBatchCommand));
        }

        public static CommandCollection Instance
        {
            get
            {
                // Creation happens under the lock, so concurrent first calls still share one
                // instance.
                lock (SyncObject)
                {
                    if (instance == null)
                    {
                        instance = new CommandCollection();
                    }

                    return instance;
                }
            }
        }

        public IBatchCommand this[string name]
        {
            // Hashtable returns null for a missing key, so an unknown name yields null.
            get { return (IBatchCommand)commands[name.ToLower()]; }
        }

    }
}
