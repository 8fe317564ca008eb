/*
 * Exercises the command-line parser, the manager that dispatches batch commands, the shared
 * command collection and the static reader; RecordingCommand keeps the arguments the manager hands
 * it, so each test can check which values reach which command.
 */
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
            /// <summary>
            /// Stays null until Execute runs, which is how the tests tell an unrun command from one
            /// given no arguments.
            /// </summary>
            public string[] Received { get; private set; }

            public void Execute(string[] arguments)
            {
                Received = arguments ?? new string[0];
            }
        }

        [Fact]
        public void ParserReadsSwitchesFilesAndTheLoadFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "-mode fast\r\nignored\r\n-Level 3\r\n");
            try
            {
                CommandLineParser parser = new CommandLineParser(new[] { "project.xml", "-out", "a b.txt", "-quiet", "@" + file, "@missing.txt", "-MODE", "slow" });

                Assert.Equal("project.xml", parser.LoadFilePath);
                Assert.Equal("a b.txt", parser["OUT"].Value);
                Assert.True(parser.Exists("Quiet"));
                Assert.Equal("", parser["quiet"].Value);
                // The file's "-mode fast" is read before "-MODE slow", so a name lookup returns
                // the first match while the later entry stays in the list.
                Assert.Equal("fast", parser["mode"].Value);
                Assert.Equal("3", parser["level"].Value);
                Assert.False(parser.Exists("missing"));
                Assert.Equal("", parser["missing"].Value);
                // Entries run out 0, quiet 1, mode 2, Level 3, MODE 4: the missing @ file and the
                // plain "ignored" line add none, and Variable keeps the typed case.
                Assert.Equal("MODE", parser[4].Variable);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ParserSplitsAtTheValueDelimiter()
        {
            // Only the first '=' splits, so the path keeps its second '='; an '=' right after the
            // prefix is not taken as a split, so the name becomes "=lead".
            CommandLineParser parser = new CommandLineParser(new[] { "/path=C:\\My Files=x", "/empty=", "/=lead" }, '/', '=');

            Assert.Null(parser.LoadFilePath);
            Assert.Equal("C:\\My Files=x", parser["path"].Value);
            Assert.Equal("", parser["empty"].Value);
            Assert.True(parser.Exists("=lead"));
        }

        [Fact]
        public void RegisteredCommandRunsWithItsArguments()
        {
            RecordingCommand export = new RecordingCommand("export", "out", "quiet", "missing");
            // Passing null to the params parameter leaves ArgumentNames null rather than an empty
            // array.
            RecordingCommand import = new RecordingCommand("import", null);

            CommandLineManager manager = new CommandLineManager(new CommandLineParser(new[] { "-Export", "-out", "a.txt", "-quiet", "-import" }));
            manager.AddCommandRange(new IBatchCommand[] { import, export });

            manager.Execute();

            // Values follow the order of ArgumentNames: a switch without a value gives "", an
            // absent one null.
            Assert.Equal(new[] { "a.txt", "", null }, export.Received);
            // The test expects import not to run although -import is on the line.
            Assert.Null(import.Received);
        }

        [Fact]
        public void HelpSwitchPrintsTheCommandsInsteadOfRunningThem()
        {
            RecordingCommand export = new RecordingCommand("export", "out");
            CommandLineManager manager = new CommandLineManager(new CommandLineParser(new[] { "-export", "-?" }));
            manager.AddCommand(export);
            TextWriter previous = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                manager.Execute();
            }
            finally
            {
                Console.SetOut(previous);
            }

            Assert.Null(export.Received);
            // Each command prints its name, its description, a blank line, its command-line form
            // and another blank line.
            Assert.Equal("export\r\nDoes export\r\n\r\n-export\r\n\r\n", output.ToString());
        }

        [Fact]
        public void CommandCollectionFindsCommandsByNameAndCategory()
        {
            Guid image = new Guid(Guids.Category.Image);
            // The collection instance outlives this test, so a fresh name keeps runs apart.
            string name = "Convert" + Guid.NewGuid().ToString("N");
            RecordingCommand first = new RecordingCommand(name) { Category = image };
            RecordingCommand second = new RecordingCommand(name.ToUpper()) { Category = image };
            CommandCollection.Instance.AddCommand(first);
            // The second name differs only in case, so it replaces the first: the indexer returns
            // it and GetAll no longer holds the first.
            CommandCollection.Instance.AddCommand(second);

            Assert.Same(second, CommandCollection.Instance[name]);
            Assert.Null(CommandCollection.Instance["unknown" + name]);
            Assert.Contains(second, CommandCollection.Instance.GetCommands(image));
            Assert.DoesNotContain(first, CommandCollection.Instance.GetAll());
            Assert.DoesNotContain(second, CommandCollection.Instance.GetCommands(Guid.Empty));
        }

        [Fact]
        public void ReaderFindsCommandValuesOrDefaults()
        {
            CommandLineReader.Refresh(new[] { "app.exe", "SET", "Mode", "fast", "on", "level" });

            Assert.Equal("app.exe", CommandLineReader.GetValue(0));
            // "set/mode" matches the consecutive words SET Mode regardless of case, then the next
            // two arguments are returned.
            Assert.Equal(new[] { "fast", "on" }, CommandLineReader.GetValues("set/mode", 2, "x"));
            // Only two arguments follow "fast", so the third slot takes the default "x".
            Assert.Equal(new[] { "on", "level", "x" }, CommandLineReader.GetValues("fast", 3, "x"));
            Assert.Equal("x", CommandLineReader.GetValue("level", "x"));
            // "level" does not directly follow SET, so the path finds nothing.
            Assert.Equal("x", CommandLineReader.GetValue("set/level", "x"));
        }
    }
}
