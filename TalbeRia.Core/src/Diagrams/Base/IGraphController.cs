using System;
using System.Collections.Generic;
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Core.Diagrams.Base
{
  /// <summary>
  /// Root of a diagram: owns layers, data sources, fields and services, and routes messages.
  /// </summary>
  public interface IGraphController : ILogicalItem
  {
    IReadOnlyCollection<IDataSource> DataSources { get; }
    IReadOnlyCollection<Field> RegisteredFields { get; }
    IReadOnlyDiagramLayerCollection Layers { get; }

    Services.IManipulationService ManipulationService { get; }
    Services.ISelectionService SelectionService { get; }
    Services.ISerializationService SerializationService { get; }
    Services.IUndoRedoService UndoRedoService { get; }

    IDiagramLayerFactory LayerFactory { get; }
    IDiagramItemFactory ItemFactory { get; }
    ISymbolFactory SymbolFactory { get; }

    /// <summary>
    /// Gets or sets surface are size of undefined element.
    /// </summary>
    SizeF SurfaceAreaSize { get; set; }

    /// <summary>
    ///  Gets or Sets visible window region.
    /// </summary>
    RectangleF Viewport { get; set; }

    /// <summary>
    /// Gets or sets zoom level.
    /// </summary>
    float Zoom { get; set; }


    /// <summary>
    /// Gets or editor options model.
    /// </summary>
    EditorOptions EditorOptions { get; }

    /// <summary>
    /// Occurs when surface area dimensions was changed.
    /// </summary>
    event Action<SizeF> SurfaceAreaSizeChanged;

    /// <summary>
    /// Occurs when new viewport region was specified.
    /// </summary>
    event Action<RectangleF> ViewportChanged;

    /// <summary>
    /// Occurs when zoom was changed.
    /// </summary>
    event Action<float> ZoomChanged;

    event Action<DiagramMessage> MessageReceived;

    /// <summary>
    /// Finds the layer that contains the item.
    /// </summary>
    IDiagramLayer LayerForItem(IDiagramItem item);

    /// <summary>
    /// The shorter overloads leave the layer and z-index choice to the controller.
    /// </summary>
    void AddItem(IDiagramItem item);
    void AddItem(IDiagramItem item, IDiagramLayer layer);
    /// <summary>
    /// setZIndex is passed on to decide whether the layer assigns a z-index.
    /// </summary>
    void AddItem(IDiagramItem item, IDiagramLayer layer, bool setZIndex);
    bool RemoveItem(IDiagramItem item);
    /// <summary>
    /// The bool results report whether removal happened.
    /// </summary>
    bool RemoveItems(IDiagramItem[] items);

    /// <summary>
    /// Returns whether the source was added.
    /// </summary>
    bool AddDataSource(IDataSource item);
    bool RemoveDataSource(IDataSource item);

    /// <summary>
    /// Creates a layer through LayerFactory and adds it.
    /// </summary>
    IDiagramLayer AddNewLayer();
    void AddLayer(IDiagramLayer layer);
    void RemoveLayer(IDiagramLayer layer);
    void RemoveAllLayers();

    /// <summary>
    /// Returns an undoable command rather than grouping at once.
    /// </summary>
    IUndoableCommand Group(IDiagramItem[] items);
    /// <summary>
    /// Reverses Group for one group item.
    /// </summary>
    IUndoableCommand Ungroup(IGroupDiagramItem group);

    /// <summary>
    /// Scrolls the viewport so the item or point is visible.
    /// </summary>
    void MakeVisible(IDiagramItem item);
    void MakeVisible(PointF point);

    Field GetField(string name);
    /// <summary>
    /// initField sets up a field only when it has to be created.
    /// </summary>
    Field GetOrCreateField(string name, Action<Field> initField);
    /// <summary>
    /// Registers the field.
    /// </summary>
    /// <returns><c>True</c>, if there was no field registered with such name</returns>
    bool RegisterField(Field field);
    /// <summary>
    /// Returns whether the field was unregistered.
    /// </summary>
    bool UnregisterField(Field field);

    /// <summary>
    /// Delivers a message into the graph; MessageReceived reports incoming messages.
    /// </summary>
    void DispatchMessage(DiagramMessage message);
  }
}
