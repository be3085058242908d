/*
 * Holds signal-to-enum mappings keyed by each mapping's Signals instance, so adding a repeated key
 * throws.
 */
namespace StateSignalMapping
{
    using System.Collections.ObjectModel;

    public class SignalStateMapedCollection : KeyedCollection<Signals, SignalEnumMapping>
    {
        protected override Signals GetKeyForItem(SignalEnumMapping item)
        {
            return item.Signal;
        }
    }
}
