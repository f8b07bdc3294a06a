/*
 * Keeps a diagram as a stack of layers and tracks which layer holds each top-level item, so that
 * adding, removing, grouping and ungrouping keep layer membership, z-order and selection
 * consistent. Composite items are stored with their leaf children on the layer, while only the
 * composite is indexed and ordered logically. Group and ungroup build undoable commands from a
 * pair of private delegates that undo each other. Items with a data source and next-record enabled
 * share a page size and get consecutive record numbers, recomputed on add and delete. Messages
 * flow from the controller through its layers until one is handled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Collections;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Services;

namespace TalbeRia.Core.Diagrams
{
    // Konkrétny GraphController
    public class GraphController : IGraphController, ILogicalItem, INextRecordController
    {
        /// <summary>
        /// Construction order matters: the factories must be stored before AddNewLayer, so the
        /// controller always starts with one layer. Services are created and attached only after
        /// that layer exists.
        /// </summary>
        public GraphController(IDiagramLayerFactory layerFactory, ISelectionItemFactory selectionFactory, IGroupDiagramItemFactory groupFactory, IDiagramItemFactory itemFactory, ISymbolFactory symbolFactory)
        {
            this.LayerIndex = new Dictionary<IDiagramItem, IDiagramLayer>();
            this.layerFactory = layerFactory;
            this.selectionItemFactory = selectionFactory;
            this.groupItemFactory = groupFactory;
            this.itemFactory = itemFactory;
            this.symbolFactory = symbolFactory;
            this.layers = new DiagramLayerCollection();
            this.registeredFields = new List<Field>();
            this.dataSources = new List<IDataSource>();
            this.editorOptions = new EditorOptions();

            // Ensures Layers.TopLayer exists for AddItem(item) and the next-record methods.
            this.AddNewLayer();
            this.services = new HashSet<IGraphService>();
            // RegisterServicesOverride is virtual and runs from this constructor, so an override
            // runs before a derived class's constructor body.
            this.InitializeServices();
        }


        /**
         * Vzťahuje sa na správanie nextRecord v rámci workflow a pre item aj pre subitemy - (rovnako to bude fungovať pre serialozation)
         */
        public IReadOnlyCollection<IDataSource> DataSources => this.dataSources;

        #region IGraphController

        public event Action<SizeF>                SurfaceAreaSizeChanged;
        public event Action<RectangleF>           ViewportChanged;
        public event Action<float>                ZoomChanged;
        public event Action<DiagramMessage> MessageReceived;
        public IReadOnlyDiagramLayerCollection    Layers => this.layers;
        public IManipulationService               ManipulationService => this.manipulationService;
        public ISelectionService                  SelectionService => this.selectionService;
        public ISerializationService              SerializationService => this.serializationService;
        public IUndoRedoService                   UndoRedoService => this.undoRedoService;
        public SizeF SurfaceAreaSize
        {
            get => this.surfaceAreaSize;
            set
            {
                if (this.surfaceAreaSize == value)
                    return;
                this.surfaceAreaSize = value;
                this.SurfaceAreaSizeChanged?.Invoke(value);
            }
        }

        public float Zoom
        {
            get => this.zoom;
            set
            {
                if (this.zoom == value)
                    return;
                this.zoom = value;
                this.ZoomChanged?.Invoke(value);
            }
        }

        public EditorOptions EditorOptions => this.editorOptions;

        public RectangleF Viewport
        {
            get => this.viewport;
            set
            {
                if (this.viewport == value)
                    return;
                this.viewport = value;
                this.ViewportChanged?.Invoke(value);
            }
        }

        public IDiagramLayerFactory LayerFactory => this.layerFactory;
        public IDiagramItemFactory ItemFactory => this.itemFactory;
        public ISymbolFactory SymbolFactory => this.symbolFactory;

        /// <summary>
        /// Group members are not indexed while grouped, so this returns null for them and for
        /// unknown items.
        /// </summary>
        public IDiagramLayer LayerForItem(IDiagramItem item) => this.LayerIndex.TryGetValue(item, out var layer) ? layer : null;

        public void AddItem(IDiagramItem item)
        {
            // NEXT RECORD - ak pridavam item tak aktualizacia celkoveho poctu nextrecords
            UpdateNextRecordOnAddItem(item as INextRecordTarget); // musi byt pred INextRecordEnable!
            // Only this overload updates next-record numbering; the overloads taking a layer skip
            // it.
            this.AddItemTo(item, this.layers.TopLayer, true, true);
        }

        public void AddItem(IDiagramItem item, IDiagramLayer layer) => this.AddItemTo(item, layer, true, true);

        public void AddItem(IDiagramItem item, IDiagramLayer layer, bool setZIndex) => this.AddItemTo(item, layer, true, setZIndex);

        /// <summary>
        /// Leaf items go onto the layer's physical items; a composite is not added itself, and its
        /// children are added recursively with setLayerIndex false. Only the outermost item is
        /// added logically and indexed. Dictionary.Add throws if the item is already indexed.
        /// </summary>
        private void AddItemTo(IDiagramItem item, IDiagramLayer layer, bool setLayerIndex, bool setZIndex)
        {
            if (item is ICompositeDiagramItem composite)
                foreach (var child in composite)
                    this.AddItemTo(child, layer, false, setZIndex);
            else
                layer.Add(item);
            if (setLayerIndex)
            {
                layer.AddLogical(item, setZIndex);
                this.LayerIndex.Add(item, layer);
            }
        }

        /// <summary>
        /// Unindexed items return false at once, with no next-record update.
        /// </summary>
        public bool RemoveItem(IDiagramItem item)
        {
            if (!this.LayerIndex.TryGetValue(item, out var layer))
                return false;

            var result = layer.RemoveLogical(item);
            if (result)
            {
                // Mirrors AddItemTo by removing the leaf items under a composite from the layer.
                this.RecursivelyRemoveItemFromLayer(item, layer);
                this.LayerIndex.Remove(item);
                this.selectionService.RemoveFromSelection(item);
            }

            // NEXT RECORD - ak mazem item tak aktualizacia celkoveho poctu nextrecords
            UpdateNextRecordOnDeleteItem(item as INextRecordTarget);

            return result;
        }

        /// <summary>
        /// The &amp;= does not short-circuit, so every item is attempted even after a failure. The
        /// result is true only if all were removed, and false for an empty array.
        /// </summary>
        public bool RemoveItems(IDiagramItem[] items)
        {
            if (items.Length == 0)
                return false;
            var result = true;
            foreach (var item in items)
                result &= this.RemoveItem(item);
            return result;
        }

        public IDiagramLayer AddNewLayer()
        {
            var layer = this.LayerFactory.Create();
            this.AddLayer(layer);
            return layer;
        }

        public void AddLayer(IDiagramLayer layer)
        {
            this.AddLogicalChild(layer);
            this.layers.Add(layer);
        }

        public void RemoveLayer(IDiagramLayer layer)
        {
            this.RemoveLogicalChild(layer);
            this.layers.Remove(layer);
        }

        /// <summary>
        /// Each layer is detached from the controller before the collection is cleared.
        /// </summary>
        public void RemoveAllLayers()
        {
            foreach (var layer in this.layers)
                this.RemoveLogicalChild(layer);
            this.layers.Clear();
        }

        /// <summary>
        /// A null item throws ArgumentNullException, and an item not in LayerIndex throws
        /// KeyNotFoundException from the indexer. Each item's current layer and ZIndex are
        /// recorded, so ungrouping can put it back.
        /// </summary>
        public IUndoableCommand Group(IDiagramItem[] items)
        {
            if (items.Any(c => c == null))
                throw new ArgumentNullException();
            var subitemsInformation = new Dictionary<IDiagramItem, SubitemInformation>();
            foreach (var item in items)
            {
                var layer = this.LayerIndex[item];
                subitemsInformation.Add(item, new SubitemInformation(layer, item.ZIndex));
            }

            var group = this.groupItemFactory.Create(subitemsInformation);
            // Members are ordered by layer ID first, then ZIndex. Example: layer 1 with ZIndex 40
            // gives 1040, and layer 2 with ZIndex 5 gives 2005, so the first comes first. This
            // holds while ZIndex stays below 1000.
            foreach (var child in items.OrderBy(c => this.SortIndexOfSubitemInformation(subitemsInformation[c])))
                group.Add(child);
            // The group goes to the top layer. Ungroup passes the same two delegates in reverse
            // order.
            var command = new UndoableDelegateCommand<IGroupDiagramItem, IDiagramLayer>(CommandDescriptor.Group, group, this.layers.TopLayer, this.GroupMembersAdd, this.GroupMembersRemove);
            ((IDiagramItemCommand)command).Execute();
            this.selectionService.Select(group);

            return command;
        }

        /// <summary>
        /// A group that is not indexed, such as one that was already ungrouped, throws
        /// InvalidOperationException.
        /// </summary>
        public IUndoableCommand Ungroup(IGroupDiagramItem group)
        {
            if (group == null)
                throw new ArgumentNullException();
            if (!this.LayerIndex.TryGetValue(group, out var layer))
                throw new InvalidOperationException();
            var command = new UndoableDelegateCommand<IGroupDiagramItem, IDiagramLayer>(CommandDescriptor.Ungroup, group, layer, this.GroupMembersRemove, this.GroupMembersAdd);
            ((IDiagramItemCommand)command).Execute();
            this.selectionService.ClearSelection();
            // Selection moves from the group to its former members.
            this.selectionService.SelectMany(group.ToArray());
            return command;
        }

        public void MakeVisible(IDiagramItem item)
        {
            // The item bounds are passed through Zoom with the current factor before being
            // compared with the viewport. When the item is already fully inside, nothing changes
            // and no event fires.
            RectangleF bounds = item.Bounds.Zoom(this.Zoom);
            if (this.viewport.Contains(bounds))
            {
                return;
            }
            float dx = 0;
            float dy = 0;
            // The viewport is shifted by the smallest amount that brings the overflowing edge
            // inside. Example: a viewport at (0,0) of size 100x100 and bounds at (90,10) of size
            // 20x20 give dx = 110 - 100 = 10 and dy = 0, so X becomes 10. When the item is left of
            // the view, dx is negative.
            if (bounds.Right > this.viewport.Right)
            {
                dx = bounds.Right - this.viewport.Right;
            }
            else if (bounds.Left < this.viewport.Left)
            {
                dx = bounds.X - this.viewport.X;
            }

            if (bounds.Top < this.viewport.Top)
            {
                dy = bounds.Y - this.viewport.Y;
            }
            else if (bounds.Bottom > this.viewport.Bottom)
            {
                dy = bounds.Bottom - this.viewport.Bottom;
            }
            // Offset changes the viewport field in place, so the Viewport setter and its equality
            // check are bypassed and the event is raised here directly.
            this.viewport.Offset(dx, dy);
            this.ViewportChanged?.Invoke(this.viewport);
        }

        /// <summary>
        /// Same scheme as the item overload, applied to a single zoomed point.
        /// </summary>
        public void MakeVisible(PointF point)
        {
            PointF bounds = point.Zoom(this.Zoom);
            if (this.viewport.Contains(bounds))
            {
                return;
            }
            float dx = 0;
            float dy = 0;
            if (bounds.X > this.viewport.Right)
            {
                dx = bounds.X - this.viewport.Right;
            }
            else if (bounds.X < this.viewport.Left)
            {
                dx = bounds.X - this.viewport.X;
            }

            if (bounds.Y < this.viewport.Top)
            {
                dy = bounds.Y - this.viewport.Y;
            }
            else if (bounds.Y > this.viewport.Bottom)
            {
                dy = bounds.Y - this.viewport.Bottom;
            }
            this.viewport.Offset(dx, dy);
            this.ViewportChanged?.Invoke(this.viewport);
        }

        /// <summary>
        /// Names are compared with ordinal, case-sensitive ==. RegisterField keeps names unique, so
        /// SingleOrDefault finds at most one.
        /// </summary>
        public Field GetField(string name) => this.registeredFields.SingleOrDefault(c => c.Name == name);

        public Field GetOrCreateField(string name, Action<Field> initField)
        {
            var field = this.GetField(name);
            if (field == null)
            {
                field = new Field(name);
                // initField runs before registration, so it can set up the field before other code
                // can find it by name.
                initField(field);
                this.RegisterField(field);
            }
            return field;
        }

        public bool RegisterField(Field field)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            // A second field with the same name is rejected without replacing the first.
            if (this.registeredFields.Any(c => c.Name == field.Name))
                return false;
            this.registeredFields.Add(field);
            return true;
        }

        public bool UnregisterField(Field field)
        {
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            // Removal is by List equality, not by name.
            return this.registeredFields.Remove(field);
        }

        public void DispatchMessage(DiagramMessage message)
        {
            ((ILogicalItem)this).ReceiveMessage(message);
        }

        public bool AddDataSource(IDataSource item)
        {
            // An item is rejected if it is the same instance or has the same name ignoring case.
            // Example: "Orders" blocks "ORDERS".
            if (this.dataSources.Contains(item) || this.dataSources.Any(c => StringComparer.OrdinalIgnoreCase.Equals(c.Name, item.Name)))
                return false;
            this.dataSources.Add(item);
            this.NotifyDataSourceChanged(CollectionChangeAction.Add, item);
            return true;
        }

        public bool RemoveDataSource(IDataSource item)
        {
            var removed = this.dataSources.Remove(item);
            if (removed)
                this.NotifyDataSourceChanged(CollectionChangeAction.Remove, item);
            return removed;
        }

        /// <summary>
        /// Called from AddItem(item) before the item is placed on the top layer. Only items with a
        /// non-null DataSource on the top layer take part in the count and page-size update.
        /// </summary>
        public void UpdateNextRecordOnAddItem(INextRecordTarget addedTarget)
        {
            if (addedTarget == null || this.DataSources == null || this.Layers.TopLayer == null)
                return;

            int count = 0;
            // The item itself is counted apart, whether or not it is in the layer yet, so it is
            // counted once when enabled. The cast to IDataSourceTarget assumes every next-record
            // target also implements it.
            IEnumerable<INextRecordTarget> targetsHavingDatasource = this.Layers.TopLayer.Items.OfType<INextRecordTarget>().Where(x => (x as IDataSourceTarget).DataSource != null);
            // The Where query is lazy and is re-evaluated by each Count and foreach.
            if (targetsHavingDatasource != null && targetsHavingDatasource.Count() > 0)
            {
                count = targetsHavingDatasource.Count(x => x.IsNextRecordEnable && x != addedTarget) + (addedTarget.IsNextRecordEnable ? 1 : 0);

                if (count > 0)
                {
                    foreach (INextRecordTarget target in targetsHavingDatasource)
                    {
                        // Every data-bound target gets the same page size, one more than the
                        // number of enabled targets, whether or not it is enabled itself. Example:
                        // three enabled gives a page size of 4.
                        target.NextRecordPageSize = count + 1; // mame tu niekolko enablegroup s nextrecord - zvacsujeme NextRecordsPageSize o dalsi page
                    }
                }
                else
                {
                    foreach (INextRecordTarget target in targetsHavingDatasource)
                    {
                        // With no enabled target left, the page size 0 marks next-record as
                        // unused.
                        target.NextRecordPageSize = 0;
                    }
                }
            }

            // mame novy item - priradime mu posledny NextRecordNo
            if (addedTarget.IsNextRecordEnable)
            {
                // A new enabled item takes the count of enabled targets including itself as its
                // record number, or 1 when there are none. Example: with two enabled targets it
                // gets record 3. A disabled item gets 0.
                addedTarget.NextRecordNo = (count == 0 ? 1 : count);
            }
            else
            {
                // A disabled target points at element 0 of its data source.
                addedTarget.NextRecordNo = 0;
            }

            // Fills the new item's text from the data source element at its record number.
            this.SetBoundNextRecordDataSource(addedTarget as IDataSourceTarget, addedTarget.NextRecordNo);
        }

        /// <summary>
        /// Runs only if at least one top-layer target is enabled. Then every scalable-text target
        /// with a data source is refreshed, including disabled ones, which show element 0.
        /// </summary>
        public void UpdateItemsForNextRecordEnabled()
        {
            var targets = Graph.Layers.TopLayer.Items.OfType<INextRecordTarget>();
            if (targets != null && targets.Count() > 0)
            {

                if (targets.Count(x => x.IsNextRecordEnable) > 0)
                {
                    foreach (INextRecordTarget target in targets)
                    {
                        if (target is IDataSourceTarget && target is IScalableTextDiagramItem)
                        {
                            IScalableTextDiagramItem d = target as IScalableTextDiagramItem;
                            if (d.DataSource != null )
                            {
                                // The text is filled from each target's own record number;
                                // an index past the end gives a blank.
                                d.Text = d.DataSource.ElementAtOrDefault(target.NextRecordNo) ?? " ";
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Only deleting an enabled target changes numbering. Disabled deletions return at once.
        /// </summary>
        public void UpdateNextRecordOnDeleteItem(INextRecordTarget deletedTarget)
        {
            if (deletedTarget == null || !deletedTarget.IsNextRecordEnable || this.DataSources == null || this.Layers.TopLayer == null)
                return;

            int count = 0;
            var topItems = Layers.TopLayer.Items.OfType<INextRecordTarget>();
            IEnumerable<INextRecordTarget> targetHavingDatasource = topItems.Where(x => (x as IDataSourceTarget).DataSource != null);
            if (targetHavingDatasource != null && targetHavingDatasource.Count() > 0)
            {
                // countAll covers data-bound targets, enabled or not, and count covers only the
                // enabled ones.
                var countAll = targetHavingDatasource.Count();
                count = targetHavingDatasource.Count(x => x.IsNextRecordEnable);

                if (count > 0)
                { // ak mam pocet viac ako 0 - tzn je aj nejaky item s nextrecordEnable
                    // Targets are visited in record-number order. Each decision depends only on
                    // the target's own number, so the order does not change the outcome.
                    foreach (INextRecordTarget target in targetHavingDatasource.OrderBy(x => x.NextRecordNo)) // podla NextRecordNo poradim
                    {
                        // A lone remaining data-bound target that is enabled is reset to record 1
                        // with a page size of 2, which matches count + 1 for one enabled target.
                        if (countAll == 1 && target.IsNextRecordEnable)
                        {
                            target.NextRecordPageSize = 2;
                            target.NextRecordNo = 1;
                        }
                        else
                        {
                            target.NextRecordPageSize = count + 1; // mame tu niekolko enablegroup s nextrecord - zvacsujeme NextRecordsPageSize o dalsi page
                            // Numbers above the deleted one close the gap. Example: deleting
                            // record 2 from 1, 2, 3, 4 turns 3 into 2 and 4 into 3, and their text
                            // is rebound.
                            if (target.NextRecordNo > deletedTarget.NextRecordNo)
                            {
                                target.NextRecordNo--;
                                this.SetBoundNextRecordDataSource(target as IDataSourceTarget, target.NextRecordNo);
                            }
                        }
                    }
                }
                else // ak pocet prvkov je 0 - znamena ze nema ani jeden NextRecord = enable - nastavim im defaultne nextrecordpagesize na 0
                {
                    // This uses topItems, so targets without a data source are also reset to 0.
                    foreach (INextRecordTarget target in topItems)
                    {
                        target.NextRecordPageSize = 0;
                    }
                }

            }
        }

        // MODIFICATION - aktualizuje
        void SetBoundNextRecordDataSource(IDataSourceTarget target, int dataSourceIndex)
        {
            var t = target;
            if (t.DataSource != null)
            {
                if (target is IScalableTextDiagramItem)
                {
                    (target as IScalableTextDiagramItem).Text = t.DataSource.ElementAtOrDefault(dataSourceIndex) ?? " ";
                }
                if (target is IParagraphDiagramItem)
                {
                    var itemProject = target as IParagraphDiagramItem;
                    // Only the concrete ParagraphDiagramItem is updated, through its data-driven
                    // text method.
                    if (itemProject is ParagraphDiagramItem)
                    {
                        var item = itemProject as ParagraphDiagramItem;
                        var text = t.DataSource.ElementAtOrDefault(dataSourceIndex) ?? " ";
                        item.UpdateTextDataDrivenNextRecord(text);
                    }
                }
            }
        }
        #endregion

        #region ILogicalItem

        /// <summary>
        /// The layers are the controller's only logical children.
        /// </summary>
        public IReadOnlyCollection<ILogicalItem> Children => this.layers;
        public IReadOnlyCollection<Field>        RegisteredFields => this.registeredFields;
        /// <summary>
        /// The controller is the root: Graph always returns itself, Parent is always null, and both
        /// setters ignore the value.
        /// </summary>
        public IGraphController                  Graph { get => this; set { } }
        public ILogicalItem                      Parent { get => null; set { } }

        // Pekna rekurzia
        void ILogicalItem.ReceiveMessage(DiagramMessage message)
        {
            // Subscribers see the message before any layer. If one of them sets Handled, no layer
            // receives it.
            this.MessageReceived?.Invoke(message);
            foreach (var child in this.Children)
            {
                // Handled is checked before each layer, so the first layer that handles the
                // message stops delivery to later layers.
                if (message.Handled)
                    break;
                child.ReceiveMessage(message);
            }
        }

        #endregion


        /// <summary>
        /// Overrides may add or replace services. Each of the four service interfaces must be
        /// implemented by at most one registered service, or SingleOrDefault in InitializeServices
        /// throws.
        /// </summary>
        protected virtual void RegisterServicesOverride()
        {
            this.services.Add(new ManipulationService());
            this.services.Add(new SelectionService(this.selectionItemFactory));
            this.services.Add(new SerializationService());
            this.services.Add(new UndoRedoService());
        }

        private void InitializeServices()
        {
            this.RegisterServicesOverride();
            // Attach runs before the typed service fields are assigned, so services reading
            // ManipulationService, SelectionService and the others during Attach get null.
            foreach (var service in this.services)
                service.Attach(this);
            // A missing service leaves its property null.
            this.manipulationService = this.services.OfType<IManipulationService>().SingleOrDefault();
            this.selectionService = this.services.OfType<ISelectionService>().SingleOrDefault();
            this.serializationService = this.services.OfType<ISerializationService>().SingleOrDefault();
            this.undoRedoService = this.services.OfType<IUndoRedoService>().SingleOrDefault();
        }

        protected virtual void AddLogicalChild(ILogicalItem item)
        {
            item.Graph = this;
            item.Parent = this;
        }

        /// <summary>
        /// Undoes AddLogicalChild so a removed layer no longer reports this controller as its Graph
        /// or Parent.
        /// </summary>
        protected virtual void RemoveLogicalChild(ILogicalItem item)
        {
            item.Graph = null;
            item.Parent = null;
        }

        private void RecursivelyRemoveItemFromLayer(IDiagramItem item, IDiagramLayer layer)
        {
            if (!(item is ICompositeDiagramItem composite))
            {
                layer.Remove(item);
                return;
            }

            foreach (var child in composite)
                this.RecursivelyRemoveItemFromLayer(child, layer);
        }

        /// <summary>
        /// GetLayer resolves the recorded layer against this controller, and its ID weights the
        /// sort above ZIndex.
        /// </summary>
        private int SortIndexOfSubitemInformation(SubitemInformation subitemInformation) => subitemInformation.GetLayer(this).ID * 1000 + subitemInformation.ZIndex;

        /// <summary>
        /// Each member is taken out of its old layer, index and selection through RemoveItem, which
        /// also renumbers next-record targets. It is then re-added physically to the group's layer
        /// without being indexed.
        /// </summary>
        private void GroupMembersAdd(IGroupDiagramItem group, IDiagramLayer layer)
        {
            foreach (var child in group)
                this.RemoveItem(child);
            foreach (var child in group)
                this.AddItemTo(child, layer, false, true);
            // A ZIndex of -1 means the group has no stored position, so it is appended with a new
            // z-index. Otherwise it returns to its earlier position, for example on redo.
            if (group.ZIndex != -1)
                layer.InsertLogical(group, group.ZIndex);
            else
                layer.AddLogical(group, true);
            this.LayerIndex.Add(group, layer);
            // Members, including those of nested groups, get their composite as Parent.
            SetGroupParent(group);
        }

        /// <summary>
        /// The reverse of GroupMembersAdd. Members leave the group's layer and return to the layer
        /// and ZIndex recorded when the group was made, and are indexed again individually.
        /// </summary>
        private void GroupMembersRemove(IGroupDiagramItem group, IDiagramLayer layer)
        {
            foreach (var child in group)
                layer.Remove(child);
            layer.RemoveLogical(group);
            this.LayerIndex.Remove(group);
            foreach (var child in group)
            {
                var information = group.GetSubitemInformation(child);
                var subLayer = information.GetLayer(this);
                // A composite member is not added physically, matching AddItemTo, and is only
                // inserted logically.
                if (!(child is ICompositeDiagramItem))
                    subLayer.Add(child);
                subLayer.InsertLogical(child, information.ZIndex);
                this.LayerIndex.Add(child, subLayer);
            }
        }

        private readonly DiagramLayerCollection                  layers;
        private readonly HashSet<IGraphService>                  services;
        /// <summary>
        /// Maps each top-level logical item, meaning a group or an ungrouped item, to its layer.
        /// Items inside a group are not keys.
        /// </summary>
        private readonly Dictionary<IDiagramItem, IDiagramLayer> LayerIndex;
        private          IManipulationService                    manipulationService;
        private          ISelectionService                       selectionService;
        private          ISerializationService                   serializationService;
        private          IUndoRedoService                        undoRedoService;
        private readonly IDiagramLayerFactory                    layerFactory;
        private readonly ISelectionItemFactory                   selectionItemFactory;
        private readonly IGroupDiagramItemFactory                groupItemFactory;
        private readonly ISymbolFactory                          symbolFactory;
        private readonly IDiagramItemFactory                     itemFactory;

        private SizeF surfaceAreaSize;
        private RectangleF viewport;
        /// <summary>
        /// Starts at 0 until a value is assigned through Zoom.
        /// </summary>
        private float zoom;

        private EditorOptions editorOptions;

        private List<Field> registeredFields;

        // HACK -Toto sme museli dat sem, pretoze tu je dostupny datasource
        private List<IDataSource> dataSources;
        private void NotifyDataSourceChanged(CollectionChangeAction action, IDataSource item)
        {
            CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, item);
            // The message goes through DispatchMessage, so it reaches MessageReceived subscribers
            // and then the layers. Its text reads, for example, "Changed: Add".
            this.DispatchMessage(new PayloadMessage<CollectionChangeEventArgs>(DiagramMessage.DataSourcesChangedId, "Changed: " + action, args));
        }

        /// <summary>
        /// Recurses into nested composites so every level points at its immediate container.
        /// </summary>
        private static void SetGroupParent(ICompositeDiagramItem groupItem)
        {
            foreach (IDiagramItem item in groupItem)
            {
                item.Parent = groupItem;
                if (item is ICompositeDiagramItem subGroup)
                {
                    SetGroupParent(subGroup);
                }
            }
        }

    }
}
