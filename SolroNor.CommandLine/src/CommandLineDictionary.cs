/*
 * Holds parsed command-line arguments as a string dictionary; the protected constructor lets
 * serialization rebuild it through the base Dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SolroNor.CommandLine
{
    [Serializable]
    public class CommandLineDictionary : Dictionary<string, string>
    {
        protected CommandLineDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public CommandLineDictionary()
        {
        }
    }
}
