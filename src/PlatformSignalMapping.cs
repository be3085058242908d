namespace StateSignalMapping
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Configuration;
    using System.Reflection;
    using log4net;

    [Serializable]
    public class PlatformSignalMapping : SignalStateMapedCollection
    {
        private static ILog _logger = LogManager.GetLogger(typeof(PlatformSignalMapping));

        /// <summary>
        /// attempts to get the status lock state of the ALC
        /// returns a true if it is able to find it and 
        /// out parameter containing the actual state
        /// returns a false otherwise
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="signalArray"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public bool TryGetState<T>(BitArray signalArray, out T state)
        {
            // Any failure yields false and default(T): an empty input, a bad pattern character, or
            // no match with no unknown member.
            try
            {
                state = GetState<T>(signalArray);
                return true;
            }
            catch
            {
                state = default(T);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the status lock state from the ALC signals
        /// </summary>
        /// <typeparam name="T">the generic type for the state enum to return</typeparam>
        /// <param name="signalArray">the aps signal array to match with</param>
        /// <returns>an enum of type T, the state tquivalent to the signal</returns>
        /// <exception cref="InvalidOperationException">if the given type is not 
        /// an instance of Enum</exception>
        public T GetState<T>(BitArray signalArray)
        {
            // A missing PrintSignal setting reads as false, and a value that is not true or false
            // throws. Printing happens before the type check, so a non-enum T still gets printed.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["PrintSignal"]))
            {
                SignalPrinter.PrintSignal(signalArray);
            }

            if (!typeof (T).IsEnum)
            {
                throw new InvalidOperationException();
            }

            var returnedState = default(T);

            //Try to get the state with the exact match of the signals first. if Succeeds returns true
            if (TryGetMappedEnumFromSignal(ref returnedState, signalArray))
            {
                return returnedState;
            }

            //try to find an attribute UnknownAttribute. if succeeds return true
            if (TryGetEnumWithAttribute<T, UnknownAttribute>(ref returnedState))
            {
                return returnedState;
            }

            //If we can't find state or unknown attr report error. produce logs for trouble shooting
            throw ReportException<T>(signalArray);
        }

        private Exception ReportException<T>(BitArray signalArray)
        {
            var signalString = GetBitArrayString(signalArray);
            var message = String.Format("Aps Signal-State Mapping Error: Unable to Match singal and state for the given platform\n Requested State Type: {0}, Platform Signals: {1}", typeof(T), signalString);
            _logger.Error(message);
            return new Exception(message);
        }

        private bool TryGetMappedEnumFromSignal<T>(ref T resultEnum, BitArray signalArray)
        {
            if (!typeof (T).IsEnum)
            {
                throw new InvalidOperationException();
            }

            if ((signalArray != null) && (signalArray.Length > 0)) // only try to match if not empty
            {
                // Rows are checked in table order and the first row that matches both the signal
                // and type T wins. A wildcard row listed before a more specific one shadows it.
                foreach (var mappedEnum in this)
                {
                    if (!CompareSignals(signalArray, mappedEnum.Signal)) continue;

                    // Without an assembly-qualified name, Type.GetType only searches this assembly
                    // and mscorlib. Otherwise it returns null and the row is skipped.
                    var enumType = Type.GetType(mappedEnum.EnumType);
                    if (typeof(T) != enumType) continue;

                    // The parse ignores case. A value that names no member of T throws, which
                    // aborts the whole lookup instead of trying later rows.
                    resultEnum = (T)Enum.Parse(enumType, mappedEnum.EnumStringValue, true);
                    return true;
                }
                return false;
            }
            else
            {
                _logger.Error("No signals were provided as input for mapping the platform state");
                throw new Exception("No signals were provided as input for mapping the platform state");
            }
        }

        public static bool TryGetEnumWithAttribute<E, A>(ref E resultEnum)
            where A : Attribute
        {
            var eType = typeof(E);
            if (!eType.IsEnum)
            {
                throw new InvalidOperationException();
            }

            // The first public member carrying A is returned. If several members carry it,
            // reflection does not guarantee which one comes first.
            var members = eType.GetMembers();
            foreach (var member in members)
            {
                var attributes = member.GetCustomAttributes(typeof(A), false);
                if (attributes.Length <= 0) continue;

                resultEnum = (E)Enum.Parse(eType, member.Name, true);
                return true;
            }
            return false;
        }

        private string GetBitArrayString(BitArray bitArray)
        {
            var signalString = new StringBuilder();
            for (var i = 0; i < bitArray.Count; i++)
            {
                signalString.Append(bitArray[i] ? '1' : '0');
            }

            return signalString.ToString();
        }

        private static bool CompareSignals(BitArray signalArray, Signals signal)
        {
            //try to match the characters of the input signal with 
            //the signals of the state
            try
            {
                // The pattern is compared bit by bit from index 0. An input longer than the
                // pattern matches on its prefix, while a shorter input throws out of range,
                // wrapped below. For example, "1x0" matches 100, 110 and 1101.
                var signalString = signal.SignalString.ToLower();

                // An empty pattern only matches an empty input, and GetState rejects empty input
                // before reaching here. A null SignalString throws and is wrapped.
                if ((signalString.Length == 0) && (signalArray.Length != 0))
                {
                    return false;
                }

                for (var i = 0; i < signalString.Length; i++)
                {
                    if (signalString[i] == Signals.IGNORE_CHAR)
                    {
                        continue;
                    }

                    // Any character other than 0, 1 or x after lowercasing throws here.
                    if (ConvertToBoolean(signalString[i]) != signalArray[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch(Exception exception)
            {
                var message = "Unable to compare signal string to the given bit array\n";
                _logger.Warn(message, exception);
                throw new Exception(message, exception);
            }
        }

        private static bool ConvertToBoolean(char givenChar)
        {
            switch (givenChar)
            {
                case '0' :
                    {
                        return false;
                    }
                case '1' :
                    {
                        return true;
                    }
                default:
                    {
                        _logger.Error("Cannot convert char: " + givenChar + " to boolean");
                        throw new Exception("Cannot convert char: " + givenChar + " to boolean");
                    }
            }
        }
    }
}
