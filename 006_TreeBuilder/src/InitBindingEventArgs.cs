/*
 * Event data carrying the factory used to create binders for a new binding.
 */
using System;

namespace TreeBuilder
{
    public class InitBindingEventArgs
    {
        public Func<IBinder> BinderFactory { get; private set; }
        public InitBindingEventArgs(Func<IBinder> binderFactory)
        {
            BinderFactory = binderFactory;
        }
    }
}
