/*
 * Event arguments carrying one typed Value, fixed at construction and read-only outside.
 */
using System;

namespace Aldavel.Model
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
