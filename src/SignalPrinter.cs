/*
 * Appends each given bit array, written as a line of 1 and 0 characters, to SignalValues.txt in
 * the current working directory.
 */
namespace StateSignalMapping
{
    using System.Collections;
    using System.IO;

    public class SignalPrinter
    {
        private static readonly string FILE_FULL_PATH = Path.Combine(".", "SignalValues.txt");

        public static void PrintSignal(BitArray bitArray)
        {
            var content = Signals.ConvertBitArrayToString(bitArray);
            content = content +"\n\r";
            File.AppendAllText(FILE_FULL_PATH, content);
        }
    }
}
