/*
 * Holds one parsed command-line variable name and its value; both start as empty strings, so a
 * pair from the parameterless constructor reads as empty, and Value stays settable so a repeated
 * name can overwrite it.
 */
using System;

namespace Evberen.XO.Utility.CommandLine
{
    public class VariableValuePair : IDisposable
    {
        private string _variable = string.Empty;
        private string _value = string.Empty;

        internal VariableValuePair() { }

        internal VariableValuePair(string variable, string value)
            : this()
        {
            _variable = variable;
            _value = value;
        }

        public string Variable { get { return _variable; } }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public void Dispose() { }
    }
}
