/*
 * A user control holding one tree document: boxes and links on TreeCanvas, the undo history, the
 * file name and the modified flag shown in the title. Boxes and links, whether drawn, loaded or
 * pasted, are passed to Join, which turns their events into selection, dragging, linking, deleting
 * and menu edits, most of them recorded as actions in History. Executing any History action marks
 * the tree modified, and Save and Load clear the mark. Loading reads boxes before links, since
 * links find their ends by Guid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Drarenor.Utils;

namespace TreeBuilder
{
    /// <summary>
    /// One tree document: its canvas, its undo history and its file. Every change made on the
    /// canvas runs through History, so it can be undone.
    /// </summary>
    public partial class Tree : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Tree), new UIPropertyMetadata("New tree"));

        /// <summary>
        /// Shared by all trees, so nodes copied in one tree can be pasted into another.
        /// </summary>
        private static CopyObjectDTO _clipboard;

        /// <summary>
        /// The link being drawn, from StartBinding until CompleteBinding or CancelBinding; null
        /// when none is.
        /// </summary>
        private NodeBinding _binding;
        /// <summary>
        /// The boxes being dragged; set only while DoDragDrop runs, and PreviewDragOver moves
        /// nothing when it is null.
        /// </summary>
        private List<INode> _draggedNodes;
        /// <summary>
        /// A menu's dialog (a colour or a font) opens and closes while its menu is open, so each
        /// close takes the snapshot of its own open.
        /// </summary>
        private readonly Stack<Dictionary<string, object>> _snapshots = new Stack<Dictionary<string, object>>();
        /// <summary>
        /// Where the mouse was pressed on empty canvas; null when no press is in progress.
        /// _newFrame is made only once the mouse moves far enough from it.
        /// </summary>
        private Point? _frameStart;
        private NodeFrame _newFrame;

        public Tree()
        {
            InitializeComponent();
            History = new ActionHistory();
            // Every action run through History marks the tree modified and so puts the star in its
            // Title.
            History.ExecutingAction += () => SetModified(true);
        }

        public ActionHistory History { get; private set; }

        public string FileName { get; private set; }

        public bool IsModified { get; private set; }

        /// <summary>
        /// The file's name, or "New tree", with a star while there are unsaved changes.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            private set { SetValue(TitleProperty, value); }
        }

        private IEnumerable<INode> Nodes
        {
            get { return TreeCanvas.Children.OfType<INode>(); }
        }

        private IEnumerable<INode> SelectedNodes
        {
            get { return Nodes.Where(x => x.IsSelected); }
        }

        public void SetModified(bool isModified)
        {
            IsModified = isModified;
            // For a tree saved as family.tree with unsaved changes the title becomes
            // "family.tree*"; an unsaved new tree shows "New tree*".
            Title = (FileName == null ? "New tree" : Path.GetFileName(FileName)) + (isModified ? "*" : "");
        }

        #region File

        /// <summary>
        /// One XML document: every node, frame, line, arrow and triangle as it writes itself.
        /// </summary>
        public void Save(string fileName)
        {
            // Elements come in this order: nodes, frames, then lines, arrows and triangles.
            var root = new XElement("Tree", Write<TreeNode>(), Write<NodeFrame>(), Write<LineLink>(), Write<ArrowLink>(), Write<TriangleLink>());
            root.Save(fileName);

            // The name is only kept after the write succeeded, so a failed Save As leaves the old
            // name and the star.
            FileName = fileName;
            SetModified(false);
        }

        private IEnumerable<XElement> Write<T>()
        {
            // Each element is serialized to XML text and parsed back into an element so it can sit
            // under the root.
            return TreeCanvas.Children.OfType<T>().Select(x => XElement.Parse(XmlSerializationUtility.Serialize(x)));
        }

        /// <summary>
        /// Links are joined again to their boxes by the Guids that they wrote.
        /// </summary>
        public void Load(string fileName)
        {
            var root = XElement.Load(fileName);

            // Boxes come first so that every box exists before a link asks for its ends.
            var nodes = Read<TreeNode>(root).Cast<INode>().Concat(Read<NodeFrame>(root)).ToList();
            foreach (var node in nodes)
            {
                Join(node);
                // The action runs directly, not through History, so a loaded tree has nothing to
                // undo and loading does not mark it modified.
                new CreateNodeAction(TreeCanvas, node, node.TopCenter).Execute();
            }

            // Two boxes with the same Guid make ToDictionary throw, and the load fails.
            var nodesByGuid = nodes.ToDictionary(x => x.Guid);
            var links = ReadLinks<LineLink>(root, nodesByGuid).Concat(ReadLinks<ArrowLink>(root, nodesByGuid)).Concat(ReadLinks<TriangleLink>(root, nodesByGuid));
            foreach (var link in links)
            {
                Join(link);
                new NodeBindAction(TreeCanvas, link).Execute();
            }

            FileName = fileName;
            SetModified(false);
        }

        private static IEnumerable<T> Read<T>(XElement root)
        {
            // ToList deserializes each element once here, rather than again each time the result
            // is enumerated.
            return root.Elements(typeof(T).Name).Select(x => XmlSerializationUtility.Deserialize<T>(x.ToString())).ToList();
        }

        private static IEnumerable<IBinder> ReadLinks<T>(XElement root, Dictionary<Guid, INode> nodes) where T : IBinder
        {
            return root.Elements(typeof(T).Name).Select(x =>
            {
                IBinder link = XmlSerializationUtility.Deserialize<T>(x.ToString());
                // A From or To Guid that no loaded box has makes the lookup throw, failing the
                // load.
                link.From = nodes[Guid.Parse(x.Element("From").Value)];
                link.To = nodes[Guid.Parse(x.Element("To").Value)];
                return link;
            }).ToList();
        }

        #endregion

        #region Joining nodes and links

        /// <summary>
        /// Every node and frame, whether made, loaded or pasted, reports its changes here.
        /// </summary>
        private void Join(INode node)
        {
            node.Selected += (sender, e) => Select(e.ClickedNode);
            node.Delete += (sender, e) => Delete(new[] { node });
            node.DragInit += (sender, e) => Drag(e);

            // Every box must also be IBindable and IMenuChangeableObject; these casts throw for
            // one that is not.
            var bindable = (IBindable)node;
            bindable.InitBinding += (sender, e) => StartBinding(node, e);
            bindable.CompleteBinding += (sender, e) => CompleteBinding(e.Target);

            JoinMenu((IMenuChangeableObject)node);

            var treeNode = node as TreeNode;
            if (treeNode != null)
            {
                // A text edit reaches History as an action that carries both the old and the new
                // text.
                treeNode.TextChanged += (sender, e) => History.ExecuteAction(new NodeTextChangedAction(e.Node, e.OldText, e.NewText));
                treeNode.FontChanged += (sender, e) => History.ExecuteAction(new ChangeFontAction(treeNode, e.Font));
            }

            var frame = node as NodeFrame;
            if (frame != null)
            {
                // A frame reports a finished move or resize as an action ready for History.
                frame.MoveAndResizeComplete += History.ExecuteAction;
            }
        }

        private void Join(IBinder link)
        {
            // A link's Delete event brings the binder and the remove and add actions, which go
            // into History with it.
            link.Delete += (sender, e) => History.ExecuteAction(new DeleteBinderAction(TreeCanvas, e.Binder, e.RemoveAction, e.AddAction));
            JoinMenu((IMenuChangeableObject)link);
        }

        private void JoinMenu(IMenuChangeableObject obj)
        {
            obj.MenuOpened += (sender, e) => _snapshots.Push(e.Obj.MakeSnapshot());
            obj.MenuClosed += (sender, e) =>
            {
                // A close with no snapshot left, having no open to match, is ignored.
                if (_snapshots.Count == 0)
                    return;

                var snapshot = _snapshots.Pop();
                // Nothing is recorded when the menu changed nothing; otherwise the action holds
                // the before and after snapshots.
                if (e.Obj.DetectChanges(snapshot))
                {
                    History.ExecuteAction(new SnapshotAction(e.Obj, snapshot, e.Obj.MakeSnapshot()));
                }
            };
        }

        #endregion

        #region Selection

        /// <summary>
        /// With Ctrl the node is added to the selection; without it, it becomes the only one.
        /// </summary>
        private void Select(INode node)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                ClearSelection();
            }
            node.IsSelected = true;
        }

        private void ClearSelection()
        {
            foreach (var node in SelectedNodes.ToList())
            {
                node.IsSelected = false;
            }
        }

        public void SelectAll()
        {
            foreach (var node in Nodes)
            {
                node.IsSelected = true;
            }
        }

        #endregion

        #region Linking

        private void StartBinding(INode node, InitBindingEventArgs e)
        {
            // Any link already being drawn is dropped first, clearing its marks.
            CancelBinding();
            // The sources are the selected boxes plus the box the link starts from; Union keeps
            // that box only once if it is selected too.
            _binding = new NodeBinding(SelectedNodes.Union(new[] { node }), e.BinderFactory);
            foreach (IBindable source in _binding.SourceNodes)
            {
                source.IsBeingLinked = true;
            }
        }

        private void CompleteBinding(INode target)
        {
            // With no link being drawn, or a click on one of its own sources, the click is
            // ignored, so no link joins a box to itself.
            if (_binding == null || _binding.SourceNodes.Contains(target))
                return;

            foreach (var binder in _binding.Binders)
            {
                binder.To = target;
                // Each new link is joined before it is added, so its menu and Delete work at once.
                Join(binder);
            }
            // All new links go into one action, so one Undo removes them together.
            var action = new CombinedAction(_binding.Binders.Select(x => new NodeBindAction(TreeCanvas, x)));
            // Cancelling before the action runs clears the sources' linking marks and _binding.
            CancelBinding();
            History.ExecuteAction(action);
        }

        private void CancelBinding()
        {
            if (_binding == null)
                return;

            foreach (IBindable source in _binding.SourceNodes)
            {
                source.IsBeingLinked = false;
            }
            _binding = null;
        }

        #endregion

        #region Moving

        /// <summary>
        /// Drags the selected boxes (and the one grabbed) until they are dropped, then records the
        /// whole move as one action.
        /// </summary>
        private void Drag(DragInitEventArgs e)
        {
            if (!e.InitNode.IsSelected)
            {
                // Grabbing an unselected box selects it first, which clears the others unless Ctrl
                // is held.
                Select(e.InitNode);
            }

            _draggedNodes = SelectedNodes.ToList();
            var oldPositions = _draggedNodes.ToDictionary(x => x, x => x.TopCenter);
            foreach (var node in _draggedNodes)
            {
                // Example: a box with TopCenter (100, 50) grabbed at (110, 70) gets Offset (-10,
                // -20); when the mouse is over (200, 170) it is put at (190, 150).
                node.Offset = new Point(node.TopCenter.X - e.MousePosition.X, node.TopCenter.Y - e.MousePosition.Y);
                node.IsBeingDragged = true;
            }

            // DoDragDrop blocks until the drop or cancel; meanwhile TreeCanvas_PreviewDragOver
            // moves the boxes.
            DragDrop.DoDragDrop((DependencyObject)e.InitNode, e.InitNode, DragDropEffects.Move);

            foreach (var node in _draggedNodes)
            {
                node.IsBeingDragged = false;
                node.Offset = null;
            }
            // Only boxes that ended somewhere else get a move, with their new and old TopCenter; a
            // drag back to the start records nothing.
            var moves = _draggedNodes.Where(x => x.TopCenter != oldPositions[x])
                .Select(x => new MoveNodeAction(x, x.TopCenter, oldPositions[x])).ToList();
            _draggedNodes = null;
            if (moves.Count > 0)
            {
                History.ExecuteAction(new CombinedAction(moves));
            }
        }

        private void TreeCanvas_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Drags that did not start from Drag move nothing here.
            if (_draggedNodes == null)
                return;

            var position = e.GetPosition(TreeCanvas);
            foreach (var node in _draggedNodes)
            {
                node.TopCenter = new Point(position.X + node.Offset.Value.X, position.Y + node.Offset.Value.Y);
            }
            e.Effects = DragDropEffects.Move;
            e.Handled = true;
        }

        #endregion

        #region Canvas

        /// <summary>
        /// A click on empty canvas clears the selection and any link being drawn; a double-click
        /// adds a node there, and a press starts drawing a frame.
        /// </summary>
        private void TreeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on a box or link arrive with another OriginalSource and are left to that
            // element.
            if (e.OriginalSource != TreeCanvas)
                return;

            var position = e.GetPosition(TreeCanvas);
            CancelBinding();
            ClearSelection();
            // Focus moves to the canvas, away from any node text box, so Delete and Escape reach
            // Tree_KeyDown.
            TreeCanvas.Focus();

            // A double-click adds a node at the click point; the first click of the pair has
            // already started and ended a press with no frame.
            if (e.ClickCount == 2)
            {
                var node = new TreeNode();
                Join(node);
                History.ExecuteAction(new CreateNodeAction(TreeCanvas, node, position));
                return;
            }

            _frameStart = position;
            // Capturing the mouse keeps moves and the release coming here even outside the canvas.
            TreeCanvas.CaptureMouse();
        }

        private void TreeCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_frameStart == null)
                return;

            var position = e.GetPosition(TreeCanvas);
            if (_newFrame == null)
            {
                // A click, with the hand's slight movement, draws no frame.
                if (Math.Abs(position.X - _frameStart.Value.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(position.Y - _frameStart.Value.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;

                _newFrame = new NodeFrame();
                Join(_newFrame);
                // The frame is put on the canvas directly while it is drawn, and is recorded in
                // History only on release.
                TreeCanvas.Children.Add(_newFrame);
            }
            // Rect accepts the two corners in any order: from (100, 100) to (40, 160) gives X 40,
            // Y 100, a 60 by 60 size and TopCenter (70, 100).
            var rect = new Rect(_frameStart.Value, position);
            _newFrame.Size = rect.Size;
            _newFrame.TopCenter = new Point(rect.X + rect.Width / 2, rect.Y);
        }

        private void TreeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_frameStart == null)
                return;

            _frameStart = null;
            TreeCanvas.ReleaseMouseCapture();
            // No frame was made, so the press was a click and nothing is recorded.
            if (_newFrame == null)
                return;

            _newFrame.IsCreated = true;
            History.ExecuteAction(new CreateNodeAction(TreeCanvas, _newFrame, _newFrame.TopCenter));
            _newFrame = null;
        }

        /// <summary>
        /// Text boxes keep Delete for their text, so the key reaches here only from the canvas or
        /// a frame.
        /// </summary>
        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CancelBinding();
            }
            else if (e.Key == Key.Delete)
            {
                Delete(SelectedNodes.ToList());
            }
        }

        /// <summary>
        /// Each box goes with all its links, as one action.
        /// </summary>
        private void Delete(IList<INode> nodes)
        {
            // A link between two deleted boxes is in both boxes' lists, so Distinct keeps one;
            // link deletions are listed before box deletions in the combined action.
            var actions = nodes.SelectMany(x => x.Links).Distinct()
                .Select(x => (UndoableAction)new DeleteBinderAction(TreeCanvas, x))
                .Concat(nodes.Select(x => new DeleteNodeAction(TreeCanvas, x)))
                .ToList();
            // With nothing selected, no empty action goes into History.
            if (actions.Count > 0)
            {
                History.ExecuteAction(new CombinedAction(actions));
            }
        }

        #endregion

        #region Copy and paste

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var nodes = SelectedNodes.ToList();
            if (nodes.Count > 0)
            {
                // The clipboard keeps copies, so later edits to the originals don't change what is
                // pasted.
                _clipboard = Copy(nodes);
            }
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_clipboard == null)
                return;

            // The clipboard is copied again on each paste, so pasting twice adds two separate sets
            // of boxes.
            var copy = Copy(_clipboard.Nodes.Cast<INode>().Concat(_clipboard.Frames).ToList());
            foreach (var node in copy.Nodes.Cast<INode>().Concat(copy.Frames))
            {
                Join(node);
            }
            foreach (var link in copy.Lines.Cast<IBinder>().Concat(copy.Arrows).Concat(copy.Triangles))
            {
                Join(link);
            }
            // The old selection is cleared before the pasted boxes are added.
            ClearSelection();
            History.ExecuteAction(new PasteAction(TreeCanvas, copy));
        }

        /// <summary>
        /// Copies the boxes, and the links whose both ends are among them, joined to the copies.
        /// </summary>
        private static CopyObjectDTO Copy(IList<INode> nodes)
        {
            // The dynamic cast makes the Copy call bind to each box's runtime type.
            var copies = nodes.ToDictionary(x => x, x => (INode)XmlSerializationUtility.Copy((dynamic)x));
            // Only links with both ends copied are kept: copying A and B from A–B and B–C copies
            // A–B but not B–C.
            var links = nodes.SelectMany(x => x.Links).Distinct()
                .Where(x => copies.ContainsKey(x.From) && copies.ContainsKey(x.To))
                .Select(x =>
                {
                    var link = (IBinder)XmlSerializationUtility.Copy((dynamic)x);
                    link.From = copies[x.From];
                    link.To = copies[x.To];
                    // Adding the link to both copied ends' Links lets a later delete of a pasted
                    // box find it.
                    link.From.Links.Add(link);
                    link.To.Links.Add(link);
                    return link;
                })
                .ToList();

            return new CopyObjectDTO
            {
                Nodes = copies.Values.OfType<TreeNode>().ToList(),
                Frames = copies.Values.OfType<NodeFrame>().ToList(),
                Lines = links.OfType<LineLink>().ToList(),
                Arrows = links.OfType<ArrowLink>().ToList(),
                Triangles = links.OfType<TriangleLink>().ToList()
            };
        }

        #endregion
    }
}
