/*
 * Represents one signal pattern as a string of '0', '1' and 'x' characters and converts between
 * such strings and BitArray values. SignalString is the part XML serialization carries.
 * SignalsArray builds a BitArray from it on first read and caches it, so changing SignalString
 * afterwards does not refresh an array already built.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using log4net;
using System.Linq;

namespace StateSignalMapping
{
    [Serializable]
    public class Signals
    {
        private static ILog _logger = LogManager.GetLogger(typeof(Signals));
        private BitArray _bitArray;

        /// <summary>
        /// Marks a position whose bit is not checked when matching; conversion leaves that bit
        /// false.
        /// </summary>
        public const char IGNORE_CHAR = 'x';

        public string SignalString { get; set; }

        #region Methods
        [XmlIgnore]
        public BitArray SignalsArray
        {
            get
            {
                // A null or empty SignalString converts to null, so nothing is cached and the
                // conversion runs again on every read.
                if (_bitArray == null)
                {
                    _bitArray = ConvertStringToBitArray(SignalString);
                }
                return _bitArray;
            }
        }

        /// <summary>
        /// For an array holding true, false, true this returns "101".
        /// </summary>
        public static string ConvertBitArrayToString(BitArray platformSignals)
        {
            var array = new bool[platformSignals.Length];
            platformSignals.CopyTo(array, 0);

            return string.Join("", array.Select(b => b ? "1" : "0"));
        }

        public static BitArray ConvertStringToBitArray(string platformSignals)
        {

            if (string.IsNullOrEmpty(platformSignals))
            {
                return null;
            }

            // Lower-casing lets an upper-case 'X' count as the ignore character too.
            var lowerCaseSignals = platformSignals.ToLower();

            // One bit per character, so "1x0" gives true, false, false.
            var retVal = new BitArray(platformSignals.Length);

            for (int i = 0; i < lowerCaseSignals.Length; i++)
            {
                switch (lowerCaseSignals[i])
                {
                    case IGNORE_CHAR :
                    {
                        break;
                    }
                    case '0' :
                        {
                            retVal[i] = false;
                            break;
                        }
                    case '1':
                        {
                            retVal[i] = true;
                            break;
                        }
                    default:
                        {
                            _logger.Error("Unable to convert the string : " + platformSignals + " to bit array");
                            throw new Exception("Unable to convert the string : " + platformSignals + " to bit array");
                        }

                }
            }
            return retVal;
        }
        #endregion
    }
}
