namespace AppService.Managers
{
    public abstract partial class ReactiveQueueBase<TPriority, TEntry>
    {
        /// <summary>
        /// Value of an entry used to match it against a pattern: the entry itself when it implements
        /// <see cref="IMatchProperty"/>, else its int or string match value, else null (no match).
        /// </summary>
        /// <param name="entry">Entry to inspect</param>
        /// <returns>The <see cref="IMatchProperty"/> entry, an <see cref="int"/>, a <see cref="string"/> or null</returns>
        private static object? GetMatchPropertyFromType(TEntry entry)
        {
            return entry switch
            {
                IMatchProperty matchProperty => matchProperty,
                IMatchIntProperty intProperty => intProperty.IntValue,
                IMatchStringProperty stringProperty => stringProperty.StringValue,
                _ => null,
            };
        }
    }
}
