using System;
using System.IO;
using Evberen.XO.Utility.CommandLine;
using Evberen.XO.Utility.Commands.BatchCommands;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class CommandLineTests
    {
        private class RecordingCommand : IBatchCommand
        {
            public RecordingCommand(string name, params string[] argumentNames)
            {
                Name = name;
                ArgumentNames = argumentNames;
            }

            public string Name { get; }
            public string Description { get { return "Does " + Name; } }
            public string CommandLineDescription { get { return "-" + Name; } }
            public string[] ArgumentNames { get; }
            public Guid Category { get; set; }
            public string[] Received { get; private set; }

            public void Execute(string[] arguments)
            {
                Received = arguments ?? new string[0];
            }
        }

        [Fact]
        public void RegisteredCommandRunsWithItsArguments()
        {
            RecordingCommand export = new RecordingCommand("export", "out", "quiet", "missing");
            CommandLineManager manager = new CommandLineManager(new CommandLineParser(new[] { "-Export", "-out", "a.txt", "-quiet" }));
            manager.AddCommand(export);

            manager.Execute();

            Assert.Equal(new[] { "a.txt", "", null }, export.Received);
        }
    }
}
