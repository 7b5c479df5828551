// Replacement of Infragistics' UltraTree (outside code, not available here) on a standard Control
// that draws itself: nodes in insertion order, one row of Override.ItemHeight each, children shown
// under an expanded node, bold text from the node's appearance, the active node highlighted, and a
// UI element per shown node that the creation filter extends (the mapping tool's connector, target
// name and cross glyph). Elements are rebuilt, and the filter run, on each paint. Connector lines,
// sorting and node selection by drag are not done.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
	public class UltraTree : Control, ISupportInitialize
	{
		internal const int Indent = 20;
		private readonly List<UltraTreeNode> shownNodes = new List<UltraTreeNode>();
		private UltraTreeNode activeNode;
		private UIElement rootElement;
		private UIElement lastEnteredElement;

		public UltraTree()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			Nodes = new TreeNodesCollection(this, null);
		}

		public event AfterNodeChangedEventHandler AfterCollapse;
		public event AfterNodeChangedEventHandler AfterExpand;
		public event UIElementEventHandler MouseEnterElement;

		public TreeNodesCollection Nodes { get; }
		public Override Override { get; set; } = new Override();
		public DefaultableBoolean AutoScrollHorizontal { get; set; }
		public Image ExpansionIndicatorImageCollapsed { get; set; }
		public Image ExpansionIndicatorImageExpanded { get; set; }
		public NodeConnectorStyle NodeConnectorStyle { get; set; }
		public ScrollBounds ScrollBounds { get; set; }
		public IUIElementCreationFilter CreationFilter { get; set; }

		/// <summary>Selects the node and scrolls the surrounding panel so that its row is in view.</summary>
		public UltraTreeNode ActiveNode
		{
			get { return activeNode; }
			set
			{
				activeNode = value;
				Invalidate();
				_ = RootElement; // brings the shown rows up to date
				ScrollableControl panel = Parent as ScrollableControl;
				int index = shownNodes.IndexOf(value);
				if (index < 0 || panel == null || !panel.AutoScroll)
					return;
				int top = Top + index * ItemHeight;
				if (top < 0 || top + ItemHeight > panel.ClientSize.Height)
					panel.AutoScrollPosition = new Point(-panel.AutoScrollPosition.X, top - panel.AutoScrollPosition.Y);
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>The node shown on the row under a point in client coordinates, else null.</summary>
		public UltraTreeNode GetNodeFromPoint(Point point)
		{
			_ = RootElement; // brings the shown rows up to date
			if (point.Y < 0)
				return null;
			int index = point.Y / ItemHeight;
			return index < shownNodes.Count ? shownNodes[index] : null;
		}

		public void ExpandAll()
		{
			SetExpanded(Nodes, true);
		}

		public void CollapseAll()
		{
			SetExpanded(Nodes, false);
		}

		private static void SetExpanded(TreeNodesCollection nodes, bool expanded)
		{
			foreach (UltraTreeNode node in nodes)
			{
				if (node.Nodes.Count > 0)
					node.Expanded = expanded;
				SetExpanded(node.Nodes, expanded);
			}
		}

		internal int ItemHeight { get { return Override.ItemHeight > 0 ? Override.ItemHeight : Font.Height + 4; } }

		internal UIElement RootElement
		{
			get
			{
				if (rootElement == null)
					BuildElements();
				return rootElement;
			}
		}

		/// <summary>Nodes, texts or expansion changed: the elements are rebuilt on the next use.</summary>
		internal void NodesChanged()
		{
			rootElement = null;
			Invalidate();
		}

		internal void OnExpansionChanged(UltraTreeNode node)
		{
			NodesChanged();
			if (node.Expanded)
				AfterExpand?.Invoke(this, new NodeEventArgs(node));
			else
				AfterCollapse?.Invoke(this, new NodeEventArgs(node));
		}

		private void CollectShownNodes(TreeNodesCollection nodes)
		{
			foreach (UltraTreeNode node in nodes)
			{
				shownNodes.Add(node);
				if (node.Expanded)
					CollectShownNodes(node.Nodes);
			}
		}

		private void BuildElements()
		{
			foreach (UltraTreeNode node in shownNodes)
				node.element = null;
			shownNodes.Clear();
			CollectShownNodes(Nodes);
			TreeUIElement root = new TreeUIElement(this) { Rect = ClientRectangle };
			rootElement = root;
			UIElement.CreateChildElements(CreationFilter, root, () =>
			{
				int y = 0;
				foreach (UltraTreeNode node in shownNodes)
				{
					node.element = BuildNodeElement(root, node, y);
					root.ChildElements.Add(node.element);
					y += ItemHeight;
				}
			});
		}

		/// <summary>A node's element: [0] the indent and expansion indicator, [1] the selectable area holding the text.</summary>
		private UIElement BuildNodeElement(UIElement root, UltraTreeNode node, int y)
		{
			int left = node.Level * Indent, height = ItemHeight;
			NodeUIElement element = new NodeUIElement(root, node) { Rect = new Rectangle(left, y, Math.Max(0, ClientSize.Width - left), height) };
			UIElement.CreateChildElements(CreationFilter, element, () =>
			{
				element.ChildElements.Add(new ExpansionIndicatorUIElement(element) { Rect = new Rectangle(left, y, Indent, height) });
				NodeSelectableAreaUIElement area = new NodeSelectableAreaUIElement(element, node) { Rect = new Rectangle(left + Indent, y, Math.Max(0, ClientSize.Width - left - Indent), height) };
				UIElement.CreateChildElements(CreationFilter, area, () =>
				{
					int textWidth;
					using (Font font = new Font(Font, node.IsBold ? FontStyle.Bold : FontStyle.Regular))
						textWidth = (int)Math.Ceiling(DrawUtility.GetCachedGraphics(this).MeasureString(node.Text, font).Width) + 4;
					area.ChildElements.Add(new NodeTextUIElement(area, node.Text) { Rect = new Rectangle(left + Indent, y, textWidth, height) });
				});
				element.ChildElements.Add(area);
			});
			return element;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			BuildElements();
			e.Graphics.Clear(BackColor);
			rootElement.Draw(e.Graphics);
			base.OnPaint(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			NodesChanged();
		}

		/// <summary>A press on a node's expansion indicator opens or closes it; any press on a row makes its node active.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			UltraTreeNode node = GetNodeFromPoint(e.Location);
			if (node != null)
			{
				int left = node.Level * Indent;
				if (node.Nodes.Count > 0 && e.X >= left && e.X < left + Indent)
					node.Expanded = !node.Expanded;
				ActiveNode = node;
				Focus();
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			UIElement element = RootElement.ElementFromPoint(e.Location);
			if (element != lastEnteredElement)
			{
				lastEnteredElement = element;
				if (element != null)
					MouseEnterElement?.Invoke(this, new UIElementEventArgs(element));
			}
			base.OnMouseMove(e);
		}
	}

	internal class TreeUIElement : UIElement
	{
		internal TreeUIElement(UltraTree tree) : base(null, tree)
		{
		}
	}

	/// <summary>The element of one shown node (UltraTreeNode.UIElement); its context is the node.</summary>
	internal class NodeUIElement : UIElement
	{
		internal NodeUIElement(UIElement parent, UltraTreeNode node) : base(parent, null, node)
		{
		}

		public override object SelectableItem { get { return context; } }
		internal override bool IsBold { get { return ((UltraTreeNode)context).IsBold; } }
	}

	internal class ExpansionIndicatorUIElement : UIElement
	{
		internal ExpansionIndicatorUIElement(UIElement parent) : base(parent)
		{
		}

		internal override void Draw(Graphics g)
		{
			UltraTreeNode node = (UltraTreeNode)GetContext(typeof(UltraTreeNode));
			if (node.Nodes.Count == 0)
				return;
			UltraTree tree = (UltraTree)Control;
			Image image = node.Expanded ? tree.ExpansionIndicatorImageExpanded : tree.ExpansionIndicatorImageCollapsed;
			if (image != null)
			{
				g.DrawImage(image, Rect.Left + (Rect.Width - image.Width) / 2, Rect.Top + (Rect.Height - image.Height) / 2, image.Width, image.Height);
				return;
			}
			Rectangle box = new Rectangle(Rect.Left + (Rect.Width - 9) / 2, Rect.Top + (Rect.Height - 9) / 2, 8, 8);
			g.DrawRectangle(SystemPens.ControlDark, box);
			g.DrawLine(SystemPens.ControlText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
			if (!node.Expanded)
				g.DrawLine(SystemPens.ControlText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
		}
	}

	public class NodeSelectableAreaUIElement : UIElement
	{
		internal NodeSelectableAreaUIElement(UIElement parent, UltraTreeNode node) : base(parent)
		{
			Node = node;
		}

		public UltraTreeNode Node { get; }

		internal override void Draw(Graphics g)
		{
			if (Node == ((UltraTree)Control).ActiveNode && ChildElements.Count > 0)
				using (Brush brush = new SolidBrush(Color.FromArgb(70, SystemColors.Highlight)))
					g.FillRectangle(brush, ChildElements[0].Rect);
			base.Draw(g);
		}
	}

	public class NodeTextUIElement : TextUIElement
	{
		internal NodeTextUIElement(UIElement parent, string text) : base(parent, text)
		{
		}
	}
}
