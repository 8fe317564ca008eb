/*
 * Ordered store of the parser's pairs on top of CollectionBase. Adding matches names exactly,
 * while lookup by name ignores case and returns the first match, so pairs differing only in case
 * coexist but only the first is reachable by name.
 */
using System;
using System.Collections;

namespace Evberen.XO.Utility.CommandLine
{
    internal class VariableValuePairCollection : CollectionBase, IDisposable
    {
        internal VariableValuePairCollection()
        {
        }

        public void Add(string variable, string value)
        {
            foreach (VariableValuePair pair in this.List)
            {
                // Exact, case-sensitive comparison: "Out" after "out" becomes a separate entry.
                if (pair.Variable == variable)
                {
                    pair.Value = value;
                    return;
                }
            }

            VariableValuePair newPair = new VariableValuePair(variable, value);
            this.List.Add(newPair);
        }

        public VariableValuePair this[string variable]
        {
            get
            {
                foreach (VariableValuePair pair in this.List)
                {
                    if (string.Compare(pair.Variable, variable, true) == 0)
                    {
                        return pair;
                    }
                }

                // The fresh empty pair is not added to the list, so a miss never changes the
                // collection and callers can read Value without a null check.
                return new VariableValuePair();
            }
        }

        public VariableValuePair this[int index]
        {
            get { return (VariableValuePair)base.List[index]; }
        }

        public void Dispose()
        {
            foreach (VariableValuePair pair in this.List)
            {
                pair.Dispose();
            }
            // Each pair is disposed before the list is cleared.
            this.List.Clear();
        }
    }
}
