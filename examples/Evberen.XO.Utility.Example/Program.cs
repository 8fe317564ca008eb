/*
 * Registers one batch command with a command-line manager and runs it: Main wraps the process
 * arguments in a parser, the manager matches the -compare switch to CompareVersionsCommand, and
 * Execute receives the values of that command's argument names in the same order.
 */
using System;
using Evberen.XO.Utility.CommandLine;
using Evberen.XO.Utility.Commands.BatchCommands;
using Evberen.XO.Utility.Versioning;

namespace Evberen.XO.Utility.Example
{
    /// <summary>
    /// Compares two software versions given on the command line, for example
    /// -compare "1.2 SP1" -with V1.10.
    /// </summary>
    public class CompareVersionsCommand : IBatchCommand
    {
        public string Name { get { return "compare"; } }
        public string Description { get { return "Compares two software versions."; } }
        public string CommandLineDescription { get { return "-compare <version> -with <version>"; } }
        /// <summary>
        /// The order matters: Execute gets arguments[0] from -compare and arguments[1] from -with.
        /// </summary>
        public string[] ArgumentNames { get { return new[] { "compare", "with" }; } }
        public Guid Category { get { return new Guid(Guids.Category.Image); } }

        public void Execute(string[] arguments)
        {
            SoftwareVersion first = SoftwareVersion.Parse(arguments[0]);
            // A missing -with value arrives as null, so it is read as 0.0.
            SoftwareVersion second = SoftwareVersion.Parse(arguments[1] ?? "0.0");
            // When neither less nor greater holds, "=" is printed.
            string relation = first < second ? "<" : first > second ? ">" : "=";
            Console.WriteLine("{0} {1} {2}", first.DisplayVersionName, relation, second.DisplayVersionName);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            CommandLineManager manager = new CommandLineManager(new CommandLineParser(args));
            manager.AddCommand(new CompareVersionsCommand());
            manager.Execute();
        }
    }
}
