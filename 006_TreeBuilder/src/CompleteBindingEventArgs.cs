/*
 * Event data naming the target node at which a binding is completed.
 */
namespace TreeBuilder
{
    public class CompleteBindingEventArgs
    {
        public INode Target { get; private set; }
        public CompleteBindingEventArgs(INode target)
        {
            Target = target;
        }
    }
}
