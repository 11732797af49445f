// Stand-in for the outside tool library: a tree of nodes that know their parent.
using System.Collections.Generic;

namespace rage.ToolLib.DataStructures
{
    public class Tree<T>
    {
        public TreeNode<T> Root { get; set; }
    }

    public class TreeNode<T>
    {
        public TreeNode(TreeNode<T> parent)
        {
            Parent = parent;
        }

        public T Data { get; set; }

        public TreeNode<T> Parent { get; set; }

        public List<TreeNode<T>> Children { get; } = new List<TreeNode<T>>();
    }
}
