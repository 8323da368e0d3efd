// Stand-in for the host's DataGridTreeView control (torneTec.Common.Types.DataGridTreeView): a
// DataGridView whose rows are tree nodes, indented under their parent, with an image and a check
// box in the tree column. Not the host's code: written from how src/ uses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Common.Types.DataGridTreeView
{
    public enum DataGridTreeViewCheckMode { Single, Multi, MultiSelfPropagation }

    public enum DataGridTreeViewNodeCustomCheckMode { None }

    public class DataGridTreeViewNodeEventArgs : EventArgs
    {
        public DataGridTreeViewNodeEventArgs(DataGridTreeViewNode node)
        {
            Node = node;
        }

        public DataGridTreeViewNode Node { get; }
    }

    /// <summary>The column that shows the tree: indentation, check box, image and text.</summary>
    public class DataGridTreeViewColumn : DataGridViewTextBoxColumn
    {
        public DataGridTreeViewColumn()
        {
            CellTemplate = new DataGridTreeViewCell();
        }
    }

    public class DataGridTreeViewCell : DataGridViewTextBoxCell
    {
        internal const int Indent = 16;
        internal const int BoxSize = 13;

        /// <summary>The check box of a node, relative to the cell's bounds.</summary>
        internal static Rectangle CheckBoxBounds(DataGridTreeViewNode node, Rectangle cellBounds)
        {
            return new Rectangle(cellBounds.X + 2 + node.Level * Indent, cellBounds.Y + (cellBounds.Height - BoxSize) / 2, BoxSize, BoxSize);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            DataGridTreeViewNode node = OwningRow as DataGridTreeViewNode;
            DataGridTreeView tree = DataGridView as DataGridTreeView;
            if (node == null || tree == null)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            int left = 2 + node.Level * DataGridTreeViewCell.Indent;
            Rectangle box = CheckBoxBounds(node, cellBounds);
            if (node.ShowCheckBox && tree.CheckBoxes)
            {
                left += BoxSize + 3;
            }
            Image image = null;
            if (tree.ImageList != null && node.ImageIndex >= 0 && node.ImageIndex < tree.ImageList.Images.Count)
            {
                image = tree.ImageList.Images[node.ImageIndex];
            }
            int imageLeft = cellBounds.X + left;
            if (image != null)
            {
                left += image.Width + 3;
            }
            cellStyle.Padding = new Padding(left, cellStyle.Padding.Top, cellStyle.Padding.Right, cellStyle.Padding.Bottom);
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (node.ShowCheckBox && tree.CheckBoxes)
            {
                ControlPaint.DrawCheckBox(graphics, box, node.Checked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
            }
            if (image != null)
            {
                graphics.DrawImage(image, imageLeft, cellBounds.Y + (cellBounds.Height - image.Height) / 2);
            }
        }
    }

    /// <summary>A node: a row of the grid with its child nodes.</summary>
    public class DataGridTreeViewNode : DataGridViewRow
    {
        private bool isChecked;

        public DataGridTreeViewNode()
        {
            Nodes = new DataGridTreeViewNodeCollection(this);
            ImageIndex = -1;
        }

        internal DataGridTreeView Tree { get; set; }

        public DataGridTreeViewNode Parent { get; internal set; }

        public DataGridTreeViewNodeCollection Nodes { get; private set; }

        public int Level
        {
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }

        public int ImageIndex { get; set; }

        public bool ShowCheckBox { get; set; }

        /// <summary>Raises the tree's AfterCheck when the value changes.</summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (Tree != null)
                {
                    Tree.InvalidateRow(Index);
                    Tree.OnAfterCheck(new DataGridTreeViewNodeEventArgs(this));
                }
            }
        }

        public override object Clone()
        {
            DataGridTreeViewNode clone = (DataGridTreeViewNode)base.Clone();
            clone.Nodes = new DataGridTreeViewNodeCollection(clone);
            return clone;
        }

        /// <summary>The node and all its descendants, in tree order.</summary>
        internal IEnumerable<DataGridTreeViewNode> Subtree()
        {
            yield return this;
            foreach (DataGridTreeViewNode child in Nodes)
                foreach (DataGridTreeViewNode node in child.Subtree())
                    yield return node;
        }
    }

    public class DataGridTreeViewNodeCollection : IEnumerable<DataGridTreeViewNode>
    {
        private readonly List<DataGridTreeViewNode> nodes = new List<DataGridTreeViewNode>();
        private readonly DataGridTreeView tree;
        private readonly DataGridTreeViewNode parent;

        internal DataGridTreeViewNodeCollection(DataGridTreeView tree)
        {
            this.tree = tree;
        }

        internal DataGridTreeViewNodeCollection(DataGridTreeViewNode parent)
        {
            this.parent = parent;
        }

        private DataGridTreeView Tree
        {
            get { return tree ?? parent.Tree; }
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public DataGridTreeViewNode this[int index]
        {
            get { return nodes[index]; }
        }

        public DataGridTreeViewNode Add(object[] values)
        {
            return Insert(nodes.Count, values);
        }

        /// <summary>Inserts a node before the one at <paramref name="index"/>; its row goes where
        /// tree order puts it.</summary>
        public DataGridTreeViewNode Insert(int index, object[] values)
        {
            DataGridTreeView owner = Tree;
            if (owner == null)
            {
                throw new InvalidOperationException("The parent node is not part of a tree.");
            }
            int rowIndex;
            if (index < nodes.Count)
            {
                rowIndex = nodes[index].Index;
            }
            else if (nodes.Count > 0)
            {
                rowIndex = LastRowIndex(nodes[nodes.Count - 1]) + 1;
            }
            else
            {
                rowIndex = parent == null ? owner.Rows.Count : parent.Index + 1;
            }
            DataGridTreeViewNode node = new DataGridTreeViewNode { Tree = owner, Parent = parent };
            node.CreateCells(owner, values);
            nodes.Insert(index, node);
            owner.Rows.Insert(rowIndex, node);
            node.Visible = parent == null || owner.Expanded;
            return node;
        }

        /// <summary>Removes every node of the collection with its descendants.</summary>
        public void Clear()
        {
            DataGridTreeView owner = Tree;
            foreach (DataGridTreeViewNode node in nodes)
                foreach (DataGridTreeViewNode row in node.Subtree())
                    if (owner != null && row.Index >= 0)
                        owner.Rows.Remove(row);
            nodes.Clear();
        }

        public IEnumerator<DataGridTreeViewNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static int LastRowIndex(DataGridTreeViewNode node)
        {
            int last = node.Index;
            foreach (DataGridTreeViewNode row in node.Subtree())
                last = Math.Max(last, row.Index);
            return last;
        }
    }

    /// <summary>A DataGridView whose rows are the nodes of a tree.</summary>
    public class DataGridTreeView : DataGridView
    {
        public DataGridTreeView()
        {
            Nodes = new DataGridTreeViewNodeCollection(this);
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
        }

        public event EventHandler<DataGridTreeViewNodeEventArgs> AfterCheck;

        public DataGridTreeViewNodeCollection Nodes { get; }

        public bool CheckBoxes { get; set; }

        public DataGridTreeViewCheckMode CheckMode { get; set; }

        public DataGridTreeViewNodeCustomCheckMode RootCustomCheckMode { get; set; }

        public ImageList ImageList { get; set; }

        public Color LineColor { get; set; }

        /// <summary>Whether child rows are shown; ExpandAll shows them.</summary>
        internal bool Expanded { get; private set; }

        public void ExpandAll()
        {
            Expanded = true;
            foreach (DataGridViewRow row in Rows)
                row.Visible = true;
        }

        internal protected virtual void OnAfterCheck(DataGridTreeViewNodeEventArgs e)
        {
            AfterCheck?.Invoke(this, e);
        }

        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(Columns[e.ColumnIndex] is DataGridTreeViewColumn))
            {
                return;
            }
            DataGridTreeViewNode node = Rows[e.RowIndex] as DataGridTreeViewNode;
            if (node != null && CheckBoxes && node.ShowCheckBox)
            {
                Rectangle cell = GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                Rectangle box = DataGridTreeViewCell.CheckBoxBounds(node, new Rectangle(0, 0, cell.Width, cell.Height));
                if (box.Contains(e.X, e.Y))
                {
                    node.Checked = !node.Checked;
                }
            }
        }
    }
}
