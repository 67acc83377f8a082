namespace Velneria.Lib.XF
{
    /// <summary>
    /// A version of EventHandler<TEventArgs> with a typed sender argument.
    /// Use when more specific event sender type is necessary than object.
    /// A one way conversion to the original type is necessary when subscribing the event.
    /// </summary>
    /// <typeparam name="TSender">the specified sender type</typeparam>
    public delegate void TypedEventHandler<in TSender>(TSender sender, System.EventArgs e);

    /// <summary>
    /// A version of EventHandler<TEventArgs> with typed sender and event datatype.
    /// Use when more specific sender and event type is necessary than object, EventArgs.
    /// A one way conversion to the original type is necessary when subscribing the event.
    /// </summary>
    /// <typeparam name="TSender">The specified sender type.</typeparam>
    /// <typeparam name="TEventArgs">The specified argument type.</typeparam>
    public delegate void TypedEventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs e)
        where TEventArgs : System.EventArgs;

}
