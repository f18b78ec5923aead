/*
 * Pairs each source node with a new binder from the factory, one binder per node at the same
 * index, with each binder's From set to its node; To is left unset.
 */
using System.Collections.Generic;
using System.Linq;

namespace TreeBuilder
{
    public class NodeBinding
    {
        public List<INode> SourceNodes { get; private set; } 
        public List<IBinder> Binders { get; private set; }

        public NodeBinding(IEnumerable<INode> sourceNodes, System.Func<IBinder> binderFactory)
        {
            SourceNodes = sourceNodes.ToList();
            Binders = SourceNodes.Select(x => binderFactory()).ToList();
            for (var i = 0; i < SourceNodes.Count; i++ )
            {
                Binders[i].From = SourceNodes[i];
            }
        }
    }
}
