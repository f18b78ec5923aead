using System;

namespace TreeBuilder
{
    /// <summary>
    /// A box that links can start from and end at.
    /// </summary>
    public interface IBindable
    {
        bool IsBeingLinked { get; set; }

        /// <summary>
        /// Raised when a link is started from the box; the arguments make the new links.
        /// </summary>
        event Action<object, InitBindingEventArgs> InitBinding;

        /// <summary>
        /// Raised when the box is clicked, so that a link being drawn can end at it.
        /// </summary>
        event Action<object, CompleteBindingEventArgs> CompleteBinding;
    }
}
