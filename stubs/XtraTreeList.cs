// Stand-in for DevExpress XtraTreeList: a plain owner-drawn tree control with the members FoldersViewer uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Handler;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Columns {
    public class TreeListColumn {
        public int MinWidth, VisibleIndex, Width;
        public string Name;
        public bool Visible;
    }
}
namespace DevExpress.XtraTreeList.Handler {
    /// <summary>
    /// Only stores a state value and processes no input, unlike the DevExpress TreeListHandler;
    /// mouse and keys are handled by the TreeList overrides in this stub.
    /// </summary>
    public class TreeListHandler {
        public TreeListHandler(TreeList treeList) { }
        public TreeListState State { get; private set; }
        public void SetControlStateCore(TreeListState state) { State = state; }
    }
}
namespace DevExpress.XtraTreeList.Nodes {
    public class TreeListNodes : List<TreeListNode> {
        public readonly TreeList TreeList;
        public readonly TreeListNode ParentNode;
        public TreeListNodes(TreeList treeList, TreeListNode parentNode) {
            TreeList = treeList;
            ParentNode = parentNode;
        }
    }
    public class TreeListNode {
        readonly TreeListNodes owner;
        bool hasChildren, expanded;
        object value;
        public TreeListNode(int id, TreeListNodes owner) {
            Id = id;
            this.owner = owner;
            Nodes = new TreeListNodes(owner.TreeList, this);
        }
        public int Id { get; }
        public TreeListNodes Nodes { get; }
        public TreeList TreeList { get { return owner.TreeList; } }
        public TreeListNode ParentNode { get { return owner.ParentNode; } }
        public bool HasChildren {
            get { return hasChildren || Nodes.Count > 0; }
            set { hasChildren = value; TreeList.Invalidate(); }
        }
        public bool Expanded {
            get { return expanded; }
            set {
                // Raises only BeforeExpand; this stub defines none of the AfterExpand,
                // BeforeCollapse and AfterCollapse events that DevExpress TreeList has.
                if(value == expanded || value && HasChildren && !TreeList.RaiseBeforeExpand(this))
                    return;
                expanded = value;
                TreeList.Invalidate();
            }
        }
        public void Expand() { Expanded = true; }
        /// <summary>
        /// Ignores the column and keeps one value per node, while DevExpress TreeList nodes hold a
        /// value for each column.
        /// </summary>
        public virtual object GetValue(object column) { return value; }
        public void SetValue(object column, object value) {
            this.value = value;
            TreeList.Invalidate();
        }
    }
}
namespace DevExpress.XtraTreeList {
    public enum DragNodesMode { None, Single }
    public enum DrawFocusRectStyle { None }
    public enum TreeListState { Regular, Incremental }
    public interface IDragNodesProvider { }
    /// <summary>
    /// Only Editable and DragNodesMode are read in this stub; the other flags change nothing,
    /// whereas in DevExpress TreeList such options switch features like column headers, grid lines
    /// and the row indicator.
    /// </summary>
    public class TreeListOptions {
        public bool Editable, AllowIncrementalSearch, AllowBandMoving, AllowBandResizing, AllowChangeBandParent, AllowColumnMoving,
            AllowQuickHideColumns, AllowColumnMRUFilterList, AllowFilterEditor, AllowMRUFilterList, ShowAllValuesInCheckedFilterPopup,
            AddNewColumns, EnableColumnMenu, EnableFooterMenu, ShowAutoFilterRowItem, EnableAppearanceFocusedCell, SelectNodesOnRightClick,
            ShowColumns, ShowHorzLines, ShowIndentAsRowStyle, ShowIndicator, ShowVertLines;
        public DragNodesMode DragNodesMode;
        public DrawFocusRectStyle FocusRectStyle;
    }
    public class BeforeExpandEventArgs : EventArgs {
        public TreeListNode Node;
        public bool CanExpand = true;
    }
    public class FocusedNodeChangedEventArgs : EventArgs {
        public TreeListNode Node;
    }
    public class CellValueChangedEventArgs : EventArgs {
        public TreeListNode Node;
        public TreeListColumn Column;
        public object Value;
    }
    public class CustomDrawNodeImagesEventArgs : EventArgs {
        public TreeListNode Node;
        public Rectangle StateRect;
        public GraphicsCache Cache;
        public bool Handled;
    }
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);
    public class GraphicsCache {
        readonly Graphics graphics;
        public GraphicsCache(Graphics graphics) { this.graphics = graphics; }
        public void DrawImage(Image image, Rectangle rect, float x, float y, float width, float height, ColorMatrix matrix) {
            using(var attributes = new ImageAttributes()) {
                attributes.SetColorMatrix(matrix);
                graphics.DrawImage(image, rect, x, y, width, height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
    public class TreeListRowInfo {
        public TreeListNode Node;
        public Rectangle GlyphBounds, StateImageBounds, CaptionBounds;
    }
    public class TreeListViewInfo {
        readonly TreeList treeList;
        public TreeListViewInfo(TreeList treeList) { this.treeList = treeList; }
        public TreeListRowInfo GetRowInfoByPoint(Point point) {
            var rows = treeList.VisibleNodes();
            int index = point.Y / treeList.RowHeight + treeList.TopIndex;
            return point.Y >= 0 && index < rows.Count ? GetRowInfo(rows, index) : null;
        }
        internal TreeListRowInfo GetRowInfo(List<TreeListNode> rows, int index) {
            int h = treeList.RowHeight, y = (index - treeList.TopIndex) * h, x = (TreeList.Level(rows[index]) + 1) * h, s = treeList.StateImageList == null ? 0 : h;
            return new TreeListRowInfo { Node = rows[index], GlyphBounds = new Rectangle(x - h, y, h, h), StateImageBounds = new Rectangle(x, y, s, h),
                CaptionBounds = new Rectangle(x + s, y, Math.Max(treeList.Width - x - s, 0), h) };
        }
    }
    public class TreeList : Control, ISupportInitialize, IDragNodesProvider {
        TreeListNode focusedNode;
        TreeListHandler handler;
        TextBox editor;
        TreeListNode editorNode;
        Point downPoint;
        SizeF scaleFactor;
        int nextId;
        public TreeList() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            Nodes = new TreeListNodes(this, null);
            ViewInfo = new TreeListViewInfo(this);
        }
        public TreeListNodes Nodes { get; }
        public TreeListViewInfo ViewInfo { get; }
        public List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public object StateImageList { get; set; }
        public TreeListNode PressedNode { get; private set; }
        public readonly TreeListOptions OptionsBehavior = new TreeListOptions(), OptionsCustomization = new TreeListOptions(),
            OptionsDragAndDrop = new TreeListOptions(), OptionsFilter = new TreeListOptions(), OptionsFind = new TreeListOptions(),
            OptionsLayout = new TreeListOptions(), OptionsMenu = new TreeListOptions(), OptionsSelection = new TreeListOptions(), OptionsView = new TreeListOptions();
        public event BeforeExpandEventHandler BeforeExpand;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CustomDrawNodeImagesEventHandler CustomDrawNodeImages;
        public event EventHandler HiddenEditor;
        public bool Editable { get { return OptionsBehavior.Editable; } }
        public Control ActiveEditor { get { return editor; } }
        public TreeListHandler Handler { get { return handler ?? (handler = CreateHandler()); } }
        public SizeF ScaleFactor {
            get {
                if(scaleFactor.IsEmpty)
                    using(var g = CreateGraphics()) scaleFactor = new SizeF(g.DpiX / 96f, g.DpiY / 96f);
                return scaleFactor;
            }
        }
        internal int RowHeight { get { return (int)(20 * ScaleFactor.Height); } }
        internal int TopIndex;
        public TreeListNode FocusedNode {
            get { return focusedNode; }
            set {
                if(focusedNode == value)
                    return;
                for(var n = value == null ? null : value.ParentNode; n != null; n = n.ParentNode)
                    n.Expanded = true;
                focusedNode = value;
                int index = VisibleNodes().IndexOf(value), page = Math.Max(1, Height / RowHeight);
                if(index >= 0 && index < TopIndex) TopIndex = index;
                else if(index >= TopIndex + page) TopIndex = index - page + 1;
                Invalidate();
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs { Node = value });
            }
        }
        public string IncrementalText {
            set {
                var node = VisibleNodes().FirstOrDefault(x => Convert.ToString(x.GetValue(null)).StartsWith(value, StringComparison.OrdinalIgnoreCase));
                if(node != null) FocusedNode = node;
            }
        }
        /// <summary>
        /// Both do nothing here; DevExpress TreeList uses them to hold back layout updates until
        /// EndInit.
        /// </summary>
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
        protected virtual TreeListHandler CreateHandler() { return new TreeListHandler(this); }
        protected virtual TreeListNode CreateNode(int nodeId, TreeListNodes owner, object tag) { return new TreeListNode(nodeId, owner); }
        protected virtual void DoDragDrop(IDragNodesProvider provider, DragDropEffects effects) { }
        static IEnumerable<TreeListNode> Flatten(IEnumerable<TreeListNode> nodes, bool visibleOnly) {
            return nodes.SelectMany(n => new[] { n }.Concat(n.Expanded || !visibleOnly ? Flatten(n.Nodes, visibleOnly) : new TreeListNode[0]));
        }
        internal static int Level(TreeListNode node) { return node.ParentNode == null ? 0 : Level(node.ParentNode) + 1; }
        internal List<TreeListNode> VisibleNodes() { return Flatten(Nodes, true).ToList(); }
        public TreeListNode FindNode(Predicate<TreeListNode> match) { return Flatten(Nodes, false).FirstOrDefault(x => match(x)); }
        /// <summary>
        /// The tag reaches only CreateNode, because this TreeListNode has no Tag property;
        /// DevExpress AppendNode stores it in the node's Tag.
        /// </summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId, object tag) {
            var parent = FindNode(x => x.Id == parentNodeId);
            var owner = parent == null ? Nodes : parent.Nodes;
            var node = CreateNode(nextId++, owner, tag);
            node.SetValue(null, ((object[])nodeData)[0]);
            owner.Add(node);
            return node;
        }
        public void ExpandToLevel(int level) {
            foreach(var node in Flatten(Nodes, false).Where(x => Level(x) <= level).ToList())
                node.Expanded = true;
        }
        internal bool RaiseBeforeExpand(TreeListNode node) {
            var e = new BeforeExpandEventArgs { Node = node };
            BeforeExpand?.Invoke(this, e);
            return e.CanExpand;
        }
        public void MoveNextVisible() { MoveFocus(1); }
        void MoveFocus(int delta) {
            var rows = VisibleNodes();
            int index = rows.IndexOf(FocusedNode) + delta;
            if(index >= 0 && index < rows.Count) FocusedNode = rows[index];
        }
        public void ShowEditor() {
            var rows = VisibleNodes();
            int index = rows.IndexOf(FocusedNode);
            if(!Editable || editor != null || index < 0)
                return;
            editorNode = FocusedNode;
            editor = new TextBox { Text = Convert.ToString(editorNode.GetValue(null)), Bounds = ViewInfo.GetRowInfo(rows, index).CaptionBounds };
            editor.LostFocus += (s, e) => CloseEditor(true);
            Controls.Add(editor);
            editor.Focus();
            editor.SelectAll();
        }
        void CloseEditor(bool commit) {
            var textBox = editor;
            if(textBox == null)
                return;
            editor = null;
            Controls.Remove(textBox);
            Focus();
            if(commit) {
                editorNode.SetValue(null, textBox.Text);
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs { Node = editorNode, Column = Columns.FirstOrDefault(), Value = textBox.Text });
            }
            textBox.Dispose();
            HiddenEditor?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }
        protected override bool ProcessDialogKey(Keys keyData) {
            if(editor != null && (keyData == Keys.Enter || keyData == Keys.Escape)) {
                CloseEditor(keyData == Keys.Enter);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        protected override bool IsInputKey(Keys keyData) {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }
        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
                MoveFocus(e.KeyCode == Keys.Up ? -1 : 1);
            else if(e.KeyCode == Keys.F2)
                ShowEditor();
        }
        protected override void OnMouseDown(MouseEventArgs e) {
            Focus();
            var info = ViewInfo.GetRowInfoByPoint(e.Location);
            PressedNode = info == null ? null : info.Node;
            downPoint = e.Location;
            if(info != null && e.Button == MouseButtons.Left && info.GlyphBounds.Contains(e.Location))
                info.Node.Expanded = !info.Node.Expanded;
            else if(info != null)
                FocusedNode = info.Node;
            base.OnMouseDown(e);
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e) {
            var info = ViewInfo.GetRowInfoByPoint(e.Location);
            if(info != null && !info.GlyphBounds.Contains(e.Location))
                info.Node.Expanded = !info.Node.Expanded;
            base.OnMouseDoubleClick(e);
        }
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            var size = SystemInformation.DragSize;
            if(PressedNode != null && e.Button == MouseButtons.Left && OptionsDragAndDrop.DragNodesMode != DragNodesMode.None
                && (Math.Abs(e.X - downPoint.X) > size.Width || Math.Abs(e.Y - downPoint.Y) > size.Height)) {
                DoDragDrop(this, DragDropEffects.Move);
                PressedNode = null;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            PressedNode = null;
        }
        protected override void OnMouseWheel(MouseEventArgs e) {
            TopIndex = Math.Max(0, Math.Min(TopIndex - e.Delta / 40, VisibleNodes().Count - 1));
            Invalidate();
            base.OnMouseWheel(e);
        }
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            var rows = VisibleNodes();
            for(int i = TopIndex; i < rows.Count && (i - TopIndex) * RowHeight < Height; i++) {
                var info = ViewInfo.GetRowInfo(rows, i);
                bool focused = info.Node == FocusedNode;
                if(focused)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, info.CaptionBounds);
                if(info.Node.HasChildren)
                    TextRenderer.DrawText(e.Graphics, info.Node.Expanded ? "-" : "+", Font, info.GlyphBounds, ForeColor);
                if(StateImageList != null)
                    CustomDrawNodeImages?.Invoke(this, new CustomDrawNodeImagesEventArgs { Node = info.Node, StateRect = info.StateImageBounds, Cache = new GraphicsCache(e.Graphics) });
                TextRenderer.DrawText(e.Graphics, Convert.ToString(info.Node.GetValue(null)), Font, info.CaptionBounds,
                    focused ? SystemColors.HighlightText : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
