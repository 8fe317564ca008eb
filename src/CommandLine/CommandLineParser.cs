/*
 * Turns a string array of command-line arguments into variable and value pairs that callers look
 * up by name. The constructor first gathers raw "name value" strings: a leading argument that
 * starts with neither the argument delimiter nor "@" is kept as the load file path, an argument
 * starting with "@" names a file whose delimiter-prefixed lines are read in, and each
 * delimiter-prefixed argument is taken with or without a following value argument. Each gathered
 * string is then split at its first value delimiter into a pair stored in the collection. Name
 * lookups and Exists ignore case, and Dispose disposes and drops the whole collection.
 */
using System;
using System.IO;
using System.Collections;

namespace Evberen.XO.Utility.CommandLine
{
    public class CommandLineParser : IDisposable
    {
        private const string FILE_SPECIFIER = "@";

        /// <summary>
        /// Holds every parsed pair in command-line order; Dispose sets it to null.
        /// </summary>
        private VariableValuePairCollection _pairs = new VariableValuePairCollection();
        /// <summary>
        /// Stays null unless the first argument is neither an option nor an "@" file reference.
        /// </summary>
        private string loadFilePath;

        public CommandLineParser(string[] args) : this(args, '-', ' ')
        {
        }

        public CommandLineParser(string[] args, char argDelimiter, char valueDelimiter)
        {
            if (args.Length > 0)
            {
                ArrayList parameters = new ArrayList();
                int index = 0;
                // Example: {"job.xml", "-out", "result.txt"} stores "job.xml" here and starts the
                // loop at "-out"; if the first argument is "-out", the index stays 0.
                if ((args[0].Trim().IndexOf(argDelimiter.ToString()) != 0) && (args[0].IndexOf("@") != 0))
                {
                    loadFilePath = args[0];
                    index++;
                }

                while (index < args.Length)
                {
                    string parameter = args[index];
                    string fileName;

                    // A referenced file that does not exist is skipped without error, and any
                    // argument matching neither branch is dropped.
                    if (parameter.IndexOf("@") == 0)
                    {
                        fileName = parameter.Substring(1);
                        if (File.Exists(fileName))
                        {
                            this.ParseFile(fileName, argDelimiter, parameters);
                        }
                    }
                    else if (parameter.Trim().IndexOf(argDelimiter.ToString()) == 0)
                    {
                        // Only with a space as value delimiter is the next argument merged in as
                        // this option's value, and only if it is not itself an option or an "@"
                        // reference; the extra index++ skips that consumed argument.
                        if ((valueDelimiter == ' ') && (index + 1 < args.Length) && (args[index + 1].Trim().IndexOf(argDelimiter.ToString()) != 0) && (args[index + 1].IndexOf("@") != 0))
                        {
                            // Rebuilds "name value" so the split loop below can treat merged and
                            // single-argument options alike, e.g. "-out", "result.txt" becomes
                            // "out result.txt".
                            parameters.Add(parameter.Substring(1) + " " + args[index + 1]);
                            index++;
                        }
                        else
                        {
                            parameters.Add(parameter.Substring(1));
                        }
                    }

                    index++;
                }

                foreach (string parameter in parameters)
                {
                    if (parameter.Length > 0)
                    {
                        // Splits at the first delimiter only, so "out a b" gives variable "out"
                        // and value "a b"; with no delimiter, or one in the first position, the
                        // whole text becomes the variable and the value stays empty, and "out "
                        // also leaves the value empty.
                        int delimPos = parameter.IndexOf(valueDelimiter.ToString());
                        string variable = string.Empty;
                        string value = string.Empty;

                        if (delimPos > 0)
                        {
                            variable = parameter.Substring(0, delimPos);
                            if (delimPos + 1 < parameter.Length)
                            {
                                value = parameter.Substring(delimPos + 1);
                            }
                        }
                        else
                        {
                            variable = parameter;
                        }

                        // A repeated name with identical case overwrites the earlier value;
                        // differing case adds a second pair.
                        _pairs.Add(variable, value);
                    }
                }
            }
        }

        /// <summary>
        /// Set to return the full path of the load file
        /// </summary>
        public String LoadFilePath
        {
            get { return loadFilePath; }
        }

        /// <summary>
        /// Case-insensitive; an unknown name yields an empty pair rather than null.
        /// </summary>
        public VariableValuePair this[string variable]
        {
            get { return _pairs[variable]; }
        }

        public VariableValuePair this[int index]
        {
            get { return _pairs[index]; }
        }

        /// <summary>
        /// Returns TRUE if the specified parameter variable exists
        /// </summary>
        public bool Exists(string variable)
        {
            // Linear, case-insensitive search, so "Help" and "help" both match.
            foreach (VariableValuePair pair in _pairs)
            {
                if (string.Compare(pair.Variable, variable, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public void Dispose()
        {
            _pairs.Dispose();
            _pairs = null;
        }

        private void ParseFile(string fileName, char argDelimiter, ArrayList parameters)
        {
            StreamReader strmRdr = new StreamReader(fileName);
            // Splitting on '\n' and trimming each line also strips a trailing '\r' from CRLF
            // files.
            string[] lines = strmRdr.ReadToEnd().Split('\n');
            strmRdr.Close();

            foreach (string line in lines)
            {
                string parameter = line.Trim();
                // Only lines starting with the argument delimiter are kept, and a value must sit
                // on the same line, since lines are never merged as command-line arguments are.
                if (parameter.IndexOf(argDelimiter.ToString()) == 0)
                {
                    parameters.Add(parameter.Substring(1));
                }
            }
        }
    }
}
