/*
 * Ties one signal pattern to an enum type and member name.
 */
namespace StateSignalMapping
{
    public struct SignalEnumMapping
    {
        public Signals Signal;

        public string EnumType;
        public string EnumStringValue;
    }
}
