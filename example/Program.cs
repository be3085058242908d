/*
 * Command-line tool that loads the signal mapping table from MappingTable.xml, turns each argument
 * into a bit array and maps it to a StatusLockState. It prints one line per argument, showing
 * either the state or the error.
 */
namespace Example
{
    using System;
    using log4net.Config;
    using StateSignalMapping;

    public enum StatusLockState
    {
        Locked,
        Unlocked,
        InTransition,
        [Unknown]
        Unknown
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            BasicConfigurator.Configure();
            var mappingTable = XmlTableLoader.LoadMappingTable("MappingTable.xml");
            foreach (var reading in args)
            {
                try
                {
                    var state = mappingTable.GetState<StatusLockState>(Signals.ConvertStringToBitArray(reading));
                    Console.WriteLine(reading + " -> " + state);
                }
                catch (Exception exception)
                {
                    // Catching per reading means an argument that is malformed or unmatched prints
                    // its error, and the remaining arguments are still processed.
                    Console.WriteLine(reading + " -> " + exception.Message);
                }
            }
        }
    }
}
