// Replacement of the Infragistics UltraTree object model (outside code, not available here): nodes,
// node collections, overrides, event arguments and enums, as far as the Alrorix mapping tool (017)
// uses them. Selection type, sort type and connector style are kept and not acted on: nodes stay
// in insertion order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinTree
{
	public enum SelectType { Default, ExtendedAutoDrag }
	public enum SortType { Default, None }
	public enum NodeConnectorStyle { Default, Dotted }
	public enum ScrollBounds { Default, ScrollToLastItem }

	public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

	public class NodeEventArgs : EventArgs
	{
		internal NodeEventArgs(UltraTreeNode node)
		{
		}
	}

	public class Override
	{
		public SelectType SelectionType { get; set; }
		public SortType Sort { get; set; }
		/// <summary>Row height in pixels; 0 lets the font decide.</summary>
		public int ItemHeight { get; set; }
		public Appearance NodeAppearance { get; set; } = new Appearance();
	}

	public class TreeNodesCollection : IEnumerable<UltraTreeNode>
	{
		private readonly UltraTree tree;
		private readonly UltraTreeNode parent;
		private readonly List<UltraTreeNode> nodes = new List<UltraTreeNode>();

		internal TreeNodesCollection(UltraTree tree, UltraTreeNode parent)
		{
			this.tree = tree;
			this.parent = parent;
		}

		public int Count { get { return nodes.Count; } }
		public Override Override { get; } = new Override();

		public UltraTreeNode Add(string text)
		{
			return Add(null, text);
		}

		public UltraTreeNode Add(string key, string text)
		{
			UltraTreeNode node = new UltraTreeNode(tree, parent, text);
			nodes.Add(node);
			tree.NodesChanged();
			return node;
		}

		public void Clear()
		{
			nodes.Clear();
			tree.NodesChanged();
		}

		public IEnumerator<UltraTreeNode> GetEnumerator()
		{
			return nodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class UltraTreeNode
	{
		private readonly UltraTree tree;
		private string text;
		private bool expanded;
		internal UIElement element;

		internal UltraTreeNode(UltraTree tree, UltraTreeNode parent, string text)
		{
			this.tree = tree;
			this.text = text;
			Parent = parent;
			Nodes = new TreeNodesCollection(tree, this);
		}

		public UltraTreeNode Parent { get; }
		public TreeNodesCollection Nodes { get; }
		public Override Override { get; } = new Override();
		public int Level { get { return Parent == null ? 0 : Parent.Level + 1; } }

		public string Text
		{
			get { return text; }
			set { text = value; tree.NodesChanged(); }
		}

		/// <summary>Shows or hides the children and raises AfterExpand or AfterCollapse.</summary>
		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if (expanded == value)
					return;
				expanded = value;
				tree.OnExpansionChanged(this);
			}
		}

		/// <summary>The node's element while it is shown (its parents expanded), else null.</summary>
		public UIElement UIElement
		{
			get
			{
				_ = tree.RootElement;
				return element;
			}
		}

		internal bool IsBold { get { return Override.NodeAppearance.IsBold; } }
	}
}
