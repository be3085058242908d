namespace StateSignalMapping
{
    using System;

    /// <summary>
    /// Marks the member of a state enum that GetState returns when no row matches the signals
    /// </summary>
    public class UnknownAttribute : Attribute
    {
    }
}
