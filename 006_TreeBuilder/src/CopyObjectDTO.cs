/*
 * Groups lists of nodes, frames and three kinds of links into one object.
 */
using System.Collections.Generic;

namespace TreeBuilder
{
	public class CopyObjectDTO
	{
		public List<TreeNode> Nodes;
		public List<NodeFrame> Frames;
		public List<LineLink> Lines;
		public List<ArrowLink> Arrows;
		public List<TriangleLink> Triangles;
	}
}
