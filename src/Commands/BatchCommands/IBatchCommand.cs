using System;

namespace Evberen.XO.Utility.Commands.BatchCommands
{
    /// <summary>
    /// A command that can be run from the command line.
    /// </summary>
    public interface IBatchCommand
    {
        string Name { get; }

        string Description { get; }

        string CommandLineDescription { get; }

        /// <summary>
        /// Names of the switches whose values are handed to Execute, in this order.
        /// </summary>
        string[] ArgumentNames { get; }

        Guid Category { get; }

        void Execute(string[] arguments);
    }
}
