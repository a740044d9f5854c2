/*
 * Declares delegate types for callbacks: batched item and property-change notifications, a
 * parameterless signal, child and property change events raised through IDescribable, and a
 * Factory that builds IDeserializable objects.
 */
namespace BrivaTia
{
    using System;
    using System.Collections.Generic;

    public delegate void ItemsHandler<T> (System.Collections.Generic.IEnumerable<T> items);
    /// <summary>
    /// One call carries many changes, each item paired with its own event arguments.
    /// </summary>
    public delegate void PropertyChangedBatchHandler<T> (System.Collections.Generic.IEnumerable<System.Tuple<T, System.ComponentModel.PropertyChangedEventArgs>> changes);
    public delegate void Signal ();
    public delegate void ChildrenHandler (IDescribable parent, System.Collections.Generic.IEnumerable<IDescribable> children);
    public delegate void ChangeHandler (System.Type type, IDescribable item, System.ComponentModel.PropertyChangedEventArgs e);
    public delegate IDeserializable Factory ();
    public delegate void IVoidAction ();
}
