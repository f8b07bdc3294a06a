/*
 * Keeps one diagram layer: a plain list of items plus a list of logical children that carry
 * z-indexes. It passes the graph controller, parent link and messages down to those children.
 * AddLogical and InsertLogical place a child in the z-order, and RemoveLogical closes the gap it
 * leaves. The Bring* methods move one child through SetZIndex, which shifts only the children in
 * between. Each such move is wrapped in an undoable command that has already run when it is
 * returned. Subclasses hook property changes, messages and attach/detach through protected virtual
 * methods that are empty here.
 */
namespace TalbeRia.Core.Diagrams.Items
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Collections;
    using TalbeRia.Core.Diagrams.Commands;
    using TalbeRia.Core.Diagrams.Messaging;

    public class DiagramLayer : BindableBase, IDiagramLayer, ILogicalItem, IComparable<IDiagramLayer>
    {
        private readonly int id;
        /// <summary>
        /// Items that are only listed: Add gives them no z-index, parent or graph from this layer.
        /// </summary>
        private readonly DiagramItemCollection diagramItemCollection;
        /// <summary>
        /// Logical children: they receive this layer's graph and parent, take part in message
        /// routing and carry the z-order.
        /// </summary>
        private readonly DiagramItemCollection logicalItemsCollection;
        private bool isActive;
        private bool isEnabled;
        private string name;
        private Color background;
        private IGraphController graph;
        private ILogicalItem parent;

        /// <summary>
        /// A new layer starts active and enabled, with a name built from the id (id 3 gives "Layer
        /// 3"); Background stays at default(Color).
        /// </summary>
        public DiagramLayer(int id)
        {
            this.id = id;

            this.diagramItemCollection = new DiagramItemCollection();
            this.logicalItemsCollection = new DiagramItemCollection();

            this.isActive = true;
            this.isEnabled = true;
            this.name = $"Layer {id}";
        }

        public int ID
        {
            get { return this.id; }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                // SetProperty receives the hook, whose signature takes the old and new value; the
                // hooks in this class are empty, for subclasses.
                this.SetProperty(ref this.isActive, value, this.OnIsActiveChanged);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.SetProperty(ref this.isEnabled, value, this.OnIsEnabledChanged);
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.SetProperty(ref this.name, value, this.OnNameChanged);
            }
        }

        public Color Background
        {
            get
            {
                return this.background;
            }

            set
            {
                this.SetProperty(ref this.background, value, this.OnBackgroundChanged);
            }
        }
                
        public IReadOnlyCollection<IDiagramItem> Items
        {
            get { return this.diagramItemCollection; }
        }

        public IReadOnlyCollection<IDiagramItem> LogicalItems
        {
            get { return this.logicalItemsCollection; }
        }

        /// <summary>
        /// The layer's own hook runs first, then each logical child in collection order. Handled is
        /// checked before every child, so a message handled by OnMessageReceived or by an earlier
        /// child reaches no later child.
        /// </summary>
        void ILogicalItem.ReceiveMessage(DiagramMessage message)
        {
            this.OnMessageReceived(message);

            foreach (IDiagramItem diagramItem in this.LogicalItems)
            {
                if (message.Handled)
                    return;
                diagramItem.ReceiveMessage(message);
            }
        }

        protected virtual void OnMessageReceived(DiagramMessage message)
        {
        }

        /// <summary>
        /// Orders layers by ID alone, so a null other sorts before this layer, and two layers with
        /// the same ID compare as 0 whatever their names.
        /// </summary>
        public int CompareTo(IDiagramLayer other)
        {
            if (other == null)
                return 1;
            return id.CompareTo(other.ID);
        }

        /// <summary>
        /// Goes to Items only, so the item's Graph and Parent are left as they were.
        /// </summary>
        public void Add(IDiagramItem item)
        {
            if (item == null)
                throw new ArgumentNullException("diagramItem");
            this.diagramItemCollection.Add(item);
        }

        /// <summary>
        /// The child is appended on top: with three children at 0..2 the count becomes 4, so it
        /// gets z-index 3. With setZIndex false it keeps its own index, which may then equal
        /// another child's. AddLogicalChild runs last to hand over graph and parent.
        /// </summary>
        public void AddLogical(IDiagramItem logicalItem, bool setZIndex = true)
        {
            if (logicalItem == null)
                throw new ArgumentNullException("logicalItem");
            this.logicalItemsCollection.Add(logicalItem);
            if (setZIndex)
                logicalItem.SetZIndex(this.logicalItemsCollection.Count - 1);
            this.AddLogicalChild(logicalItem);
        }

        /// <summary>
        /// Opens a slot first by lifting every child at or above zIndex by one. For children 0,1,2
        /// and zIndex 1 they become 0,2,3, and the new one takes 1.
        /// </summary>
        public void InsertLogical(IDiagramItem logicalItem, int zIndex)
        {
            if (logicalItem == null)
                throw new ArgumentNullException("logicalItem");

            foreach(var item in this.logicalItemsCollection)
            {
                if (item.ZIndex >= zIndex)
                    item.SetZIndex(item.ZIndex + 1);
            }

            this.logicalItemsCollection.Add(logicalItem);
            logicalItem.SetZIndex(zIndex);
            this.AddLogicalChild(logicalItem);
        }

        /// <summary>
        /// Clears the item's Graph and Parent, then removes it from Items; the result tells whether
        /// it was listed. A null item skips the detach and goes to the collection as is.
        /// </summary>
        public bool Remove(IDiagramItem item)
        {
            if (item != null)
                this.RemoveLogicalChild(item);
            return this.diagramItemCollection.Remove(item);
        }

        /// <summary>
        /// FixupZIndexes closes the gap left behind. Children at 0,1,2,3 minus the one at 1 leave
        /// 0,2,3, which are renumbered to 0,1,2.
        /// </summary>
        public bool RemoveLogical(IDiagramItem logicalItem)
        {
            if (logicalItem != null)
                this.RemoveLogicalChild(logicalItem);
            bool result = this.logicalItemsCollection.Remove(logicalItem);
            this.FixupZIndexes();
            return result;
        }

        /// <summary>
        /// False only when the clamp keeps the index unchanged: with four children, an item at 3
        /// gives min(4,3)=3, so it cannot go up.
        /// </summary>
        public bool CanBringUp(IDiagramItem item)
        {
            int candidate = Math.Min(item.ZIndex + 1, this.logicalItemsCollection.Count - 1);
            return item.ZIndex != candidate;
        }

        /// <summary>
        /// False for an item at 0, because max(-1,0) is 0 again.
        /// </summary>
        public bool CanBringDown(IDiagramItem item)
        {
            int candidate = Math.Max(item.ZIndex - 1, 0);
            return item.ZIndex != candidate;
        }

        /// <summary>
        /// The command keeps the current ZIndex for undo and applies candidate through SetZIndex.
        /// It runs at once and is returned. At the top the candidate equals the current index, so
        /// SetZIndex returns without change.
        /// </summary>
        public IUndoableCommand BringUp(IDiagramItem item)
        {
            if (item == null)
                throw new ArgumentNullException("diagramItem");
            int candidate = Math.Min(item.ZIndex + 1, this.logicalItemsCollection.Count - 1);
            UndoableValueDelegateCommand<IDiagramItem, int> command = new UndoableValueDelegateCommand<IDiagramItem, int>(
                "Change z-order", item, (itm, zindex) => this.SetZIndex(item, zindex), item.ZIndex, candidate);
            command.Execute();
            return command;
        }

        public IUndoableCommand BringDown(IDiagramItem item)
        {
            if (item == null)
                throw new ArgumentNullException("diagramItem");
            int candidate = Math.Max(item.ZIndex - 1, 0);
            UndoableValueDelegateCommand<IDiagramItem, int> command = new UndoableValueDelegateCommand<IDiagramItem, int>(
                "Change z-order", item, (itm, zindex) => this.SetZIndex(item, zindex), item.ZIndex, candidate);
            command.Execute();
            return command;
        }

        /// <summary>
        /// The top slot is count-1, so every child above the item drops by one.
        /// </summary>
        public IUndoableCommand BringToTop(IDiagramItem item)
        {
            if (item == null)
                throw new ArgumentNullException("diagramItem");

            int candidate = this.logicalItemsCollection.Count - 1;

            UndoableValueDelegateCommand<IDiagramItem, int> command = new UndoableValueDelegateCommand<IDiagramItem, int>(
                "Change z-order", item, (itm, zindex) => this.SetZIndex(item, zindex), item.ZIndex, candidate);
            command.Execute();
            return command;
        }

        /// <summary>
        /// The bottom slot is 0, so every child below the item rises by one.
        /// </summary>
        public IUndoableCommand BringToBack(IDiagramItem item)
        {
            if (item == null)
                throw new ArgumentNullException("diagramItem");

            int candidate = 0;

            UndoableValueDelegateCommand<IDiagramItem, int> command = new UndoableValueDelegateCommand<IDiagramItem, int>(
                "Change z-order", item, (itm, zindex) => this.SetZIndex(item, zindex), item.ZIndex, candidate);
            command.Execute();
            return command;
        }

        protected virtual void OnIsActiveChanged(bool oldIsActive, bool newIsActive)
        {
        }

        protected virtual void OnIsEnabledChanged(bool oldIsEnabled, bool newIsEnabled)
        {
        }

        protected virtual void OnNameChanged(string oldName, string newName)
        {
        }

        protected virtual void OnBackgroundChanged(Color oldBackground, Color newBackground)
        {
        }
                
        /// <summary>
        /// Moves item to newZIndex and shifts only the children between its old and new slot by
        /// one. Moving 1 to 3 turns the children at 2 and 3 into 1 and 2. Moving 3 to 1 turns the
        /// children at 1 and 2 into 2 and 3.
        /// </summary>
        private void SetZIndex(IDiagramItem item, int newZIndex)
        {
            if (item.ZIndex == newZIndex)
                return;

            // This sort runs lazily, when a loop below starts. Its SkipWhile and TakeWhile filters
            // read item.ZIndex during that loop, so the item must keep its old index until the
            // loop ends.
            IOrderedEnumerable<IDiagramItem> orderedLogicals = this.LogicalItems.OrderBy(c => c.ZIndex);

            if(item.ZIndex < newZIndex)
            {
                foreach(IDiagramItem itm in orderedLogicals.SkipWhile(c => c.ZIndex <= item.ZIndex).TakeWhile(c => c.ZIndex <= newZIndex))
                {
                    itm.SetZIndex(itm.ZIndex - 1);
                }
            }
            else
            {
                foreach (IDiagramItem itm in orderedLogicals.SkipWhile(c => c.ZIndex < newZIndex).TakeWhile(c => c.ZIndex < item.ZIndex))
                {
                    itm.SetZIndex(itm.ZIndex + 1);
                }
            }

            // This is set last, because the filters above compare against the item's old index.
            item.SetZIndex(newZIndex);
        }

        /// <summary>
        /// Renumbers the children 0,1,2… in z-order. OrderBy sorts everything before the first
        /// change and keeps collection order for equal indexes, so duplicate indexes are split in
        /// that order.
        /// </summary>
        private void FixupZIndexes()
        {
            int candidate = 0;
            foreach(IDiagramItem itm in this.LogicalItems.OrderBy(c => c.ZIndex))
            {
                itm.SetZIndex(candidate++);
            }
        }

        #region Explicit ILogicalItem

        IGraphController ILogicalItem.Graph
        {
            get
            {
                return this.graph;
            }
            // The same reference exits early. Otherwise every logical child gets the new graph
            // before OnAttached runs; when the new graph is null, OnDettached receives the old one
            // instead. Plain Items are not touched.
            set
            {
                if (this.graph == value)
                    return;
                IGraphController oldGraph = this.graph;
                this.graph = value;
                foreach (var child in this.logicalItemsCollection)
                {
                    child.Graph = value;
                }
                if (value != null)
                    this.OnAttached(this.graph);
                else
                    this.OnDettached(oldGraph);
            }
        }

        ILogicalItem ILogicalItem.Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        IReadOnlyCollection<ILogicalItem> ILogicalItem.Children
        {
            get
            {
                return this.logicalItemsCollection;
            }
        }

        /// <summary>
        /// The child takes whatever graph the layer has now, null included. Children added before
        /// attaching are updated later by the Graph setter.
        /// </summary>
        protected virtual void AddLogicalChild(ILogicalItem item)
        {
            item.Graph = ((ILogicalItem)this).Graph;
            item.Parent = this;
        }

        protected virtual void RemoveLogicalChild(ILogicalItem item)
        {
            item.Graph = null;
            item.Parent = null;
        }

        protected virtual void OnAttached(IGraphController controller)
        {
        }

        protected virtual void OnDettached(IGraphController controller)
        {
        }

        #endregion
    }
}
