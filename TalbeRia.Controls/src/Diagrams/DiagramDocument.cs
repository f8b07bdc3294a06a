/*
 * Wraps a diagram graph controller that the constructor builds and exposes its layers, selection,
 * manipulation, undo/redo and serialization services to callers. Item and layer edits become
 * undoable commands: normally they are run and recorded through the undo/redo service, but between
 * BeginInit and EndInit they run directly with no history. The page count comes either from the
 * records behind next-record items on the top layer or from the largest answer to a page-count
 * message sent through the graph, and it is cached for PageCount. Messages the graph raises are
 * logged at debug level.
 */
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Shared;
using Prism.Logging;
using System.ComponentModel;
using TalbeRia.Core.Diagrams.Services;

namespace TalbeRia.Controls.Diagrams
{
    public class DiagramDocument : ISupportInitialize
    {
        private readonly IGraphController graph;
        private ILoggerFacade logger;
        private PropertyInformationProvider.InformationTool information;
        private bool initComplete;
        private long pageCount;

        public DiagramDocument(IDiagramItemFactory factory, ISymbolFactory symbolFactory, ILoggerFacade logger)
        {
            this.logger = logger;
            graph = new GraphController(new DiagramLayerFactory(), new SelectionItemFactory(), new GroupDiagramItemFactory(), factory, symbolFactory);
            graph.EditorOptions.SnappingOptions = new Core.Diagrams.Snapping.SnappingOptions(false, false, new System.Drawing.SizeF(5.0f, 5.0f));
            graph.MessageReceived += OnMessageReceived;

            // Built over the selection of the graph created just above;
            // SelectionPropertyInformation reads its Properties.
            information = new PropertyInformationProvider.InformationTool(SelectionService.Selection);
            // From here on, edits are recorded for undo until BeginInit clears this flag.
            initComplete = true;
        }

        public IGraphController Graph
        {
            get { return graph; }
        }

        public IDiagramDocumentPresenter Presenter { get; set; }

        public IReadOnlyDiagramLayerCollection Layers
        {
            get { return graph.Layers; }
        }

        public System.Dynamic.DynamicObject SelectionPropertyInformation
        {
            get { return information.Properties; }
        }

        public IDiagramItemFactory ItemFactory
        {
            get { return graph.ItemFactory; }
        }

        public ISelectionService SelectionService
        {
            get { return graph.SelectionService; }
        }

        public IManipulationService ManipulationService
        {
            get { return graph.ManipulationService; }
        }

        public IUndoRedoService UndoRedoService
        {
            get { return graph.UndoRedoService; }
        }

        public System.Drawing.SizeF SurfaceAreaSize
        {
            get { return graph.SurfaceAreaSize; }
            // The current size is read before the change and passed with the new one, so the
            // command holds both values for undo and redo.
            set { SafeExecute(new UndoableValueDelegateCommand<IGraphController, System.Drawing.SizeF>("SurfaceSizeUndoMessage", graph, (g,s) => g.SurfaceAreaSize = s, SurfaceAreaSize, value)); }
        }

        public float Zoom
        {
            get { return graph.Zoom; }
            // Zoom changes go straight to the graph and are not recorded for undo.
            set { graph.Zoom = value; }
        }

        public long PageCount
        {
            get { return pageCount; }
        }

        public void BeginInit()
        {
            // While this is false, SafeExecute runs commands without history, and AddNewTopLayer,
            // Group and Ungroup record nothing.
            initComplete = false;
        }

        public void EndInit()
        {
            initComplete = true;
        }

        /// <summary>
        /// When any top-layer item has next-record enabled and one has a data source, the page
        /// count comes from the record count. Otherwise it comes from the responses to a page-count
        /// message, taking the largest. With no responses it is 1. The result is also stored in
        /// PageCount.
        /// </summary>
        public Task<long> ComputePageCount()
        {
            var nextRecordTargets = Graph.Layers.TopLayer.Items.OfType<INextRecordTarget>();
            // The record-based count is only tried when the top layer holds next-record targets.
            if(nextRecordTargets != null && nextRecordTargets.Count() > 0)
            {
                var nextEnabledCount = nextRecordTargets.Count(x => x.IsNextRecordEnable);
                // Every next-record target is also an IDataSourceTarget. Without one that has a
                // data source, the count comes from the page-count message below.
                var source = (nextRecordTargets.FirstOrDefault(x => (x as IDataSourceTarget).DataSource != null) as IDataSourceTarget);
                if (nextEnabledCount > 0 && source != null)
                {
                    var dataSourceRecordCount = source.DataSource.Count();
                    // Each page uses one record plus one more per next-record item, and a short
                    // last group still gets its page. For example, 10 records with 2 enabled items
                    // gives 4 pages.
                    var sectionCountPerRecord = (nextEnabledCount + 1);
                    // Integer ceiling division: 9 records with 2 enabled items gives (9 + 3 - 1) /
                    // 3 = 3 pages, and an empty data source gives 0.
                    return Task.FromResult(pageCount = (dataSourceRecordCount + sectionCountPerRecord - 1) / sectionCountPerRecord);
                }

                // Each handler of the message can add a Task<long> to Responses.
                var pageCountRequestWithDataSource = new RequestMessage<Task<long>>(DiagramMessage.GetPageCountMessageId, "Get Page Count Message");
                Graph.DispatchMessage(pageCountRequestWithDataSource);
                if (!pageCountRequestWithDataSource.Responses.Any())
                {
                    return Task.FromResult(pageCount = 1);
                }

                // If any response task faults, c.Result throws inside the continuation, so the
                // returned task faults and pageCount keeps its earlier value.
                return Task.WhenAll(pageCountRequestWithDataSource.Responses).ContinueWith(c => pageCount = c.Result.Max());
            }

            // Used when the top layer has no next-record targets at all.
            var pageCountRequest = new RequestMessage<Task<long>>(DiagramMessage.GetPageCountMessageId, "Get Page Count Message");
            Graph.DispatchMessage(pageCountRequest);
            if (!pageCountRequest.Responses.Any())
            {
                return Task.FromResult(pageCount = 1);
            }

            return Task.WhenAll(pageCountRequest.Responses).ContinueWith(c => pageCount = c.Result.Max());
        }

        public void AddItem(IDiagramItem item, IDiagramLayer layer)
        {
            // Undo removes the item and redo adds it back to the same layer it was given.
            SafeExecute(new UndoableDelegateCommand<IDiagramItem, IDiagramLayer>("AddItemUndoMessage", item, layer, (i, l) => graph.AddItem(i, l), (i, l) => graph.RemoveItem(i)));
        }

        public void AddItemToTopLayer(IDiagramItem item)
        {
            // With no top layer the call does nothing and records nothing.
            if (this.Layers.TopLayer == null)
                return;

            SafeExecute(new UndoableDelegateCommand<IDiagramItem>("AddItemUndoMessage", item, i => graph.AddItem(i), i => graph.RemoveItem(i)));
        }

        public void RemoveItem(IDiagramItem item)
        {
            // The layer is looked up before removal so undo can put the item back in the same
            // layer; items in no layer are ignored.
            var layer = graph.LayerForItem(item);
            if (layer == null)
                return;

            SafeExecute(new UndoableDelegateCommand<IDiagramItem, IDiagramLayer>("RemoveItemUndoMessage", item, layer, (i, l) => graph.RemoveItem(i), (i, l) => graph.AddItem(i, l)));
        }

        public IDiagramLayer AddNewTopLayer()
        {
            // The layer is created right away rather than through SafeExecute, so the command
            // below is only added to the history, not executed.
            var newLayer = graph.AddNewLayer();

            SelectionService.ClearSelection();

            // Redo adds the same layer object back and undo removes it.
            if (initComplete)
                UndoRedoService.Add(new UndoableDelegateCommand<IDiagramLayer>("AddLayerUndoMessage", newLayer, l => graph.AddLayer(l), l => graph.RemoveLayer(l)));

            return newLayer;
        }

        public void RemoveLayer(IDiagramLayer layer)
        {
            SafeExecute(new UndoableDelegateCommand<IDiagramLayer>("RemoveLayerUndoMessage", layer, l => graph.RemoveLayer(l), l => graph.AddLayer(l)));
            // Runs after the layer is removed, dropping any of that layer's items from the
            // selection.
            RemoveSelectedItems(layer);
        }

        public void Group(IDiagramItem[] items)
        {
            // The items to group are taken from the current selection.
            var itemsToGroup = SelectionService.Selection.ToArray();
            if (initComplete && itemsToGroup.Any())
            {
                // The graph performs the grouping and returns the command that describes it, which
                // is then recorded.
                var groupCommand = graph.Group(itemsToGroup);
                UndoRedoService.Add(groupCommand);
            }
        }

        public void Ungroup(IGroupDiagramItem group)
        {
            // Each selected group is ungrouped at once, even during initialization; only the
            // recording depends on initComplete.
            var commands = SelectionService.Selection.OfType<IGroupDiagramItem>().ToArray().ToArray().Select(i => graph.Ungroup(i)).ToArray();
            if (initComplete && commands.Any())
            {
                // Chaining the commands makes a single undo step restore every ungrouped group.
                UndoRedoService.Add(new UndoableCommandsChain("Ungroup items", commands));
            }
        }

        public void MakeVisible(IDiagramItem item)
        {
            graph.MakeVisible(item);
        }

        public void Save(ISerializationContext context)
        {
            graph.SerializationService.Serialize(context);
        }

        public void Load(IDeserializationContext context)
        {
            graph.SerializationService.Deserialize(context);
        }

        private void OnMessageReceived(DiagramMessage message)
        {
            logger.Log($"Diagram Message Received: {message.Content}", Category.Debug, Priority.None);
        }

        /// <summary>
        /// Loops over a copy of the selection so items can be removed from the live selection
        /// during the loop.
        /// </summary>
        private void RemoveSelectedItems(IDiagramLayer layer)
        {
            //Removes any selected items from the layer
            foreach (var item in SelectionService.Selection.ToArray())
            {
                if (layer.LogicalItems.Contains(item))
                    SelectionService.RemoveFromSelection(item);
            }
        }

        /// <summary>
        /// During initialization the command must also be an IDiagramItemCommand, otherwise the
        /// cast throws InvalidCastException.
        /// </summary>
        private void SafeExecute(IUndoableCommand c)
        {
            if (initComplete)
                UndoRedoService.Execute(c);
            else
                ((IDiagramItemCommand)c).Execute();
        }
    }
}
