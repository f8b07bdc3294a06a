/*
 * Moves diagram selections through the system clipboard as XML produced by
 * XmlItemSerializationContext. Cut and Copy serialize the current selection, and Cut also records
 * an undo step and removes the items. Paste deserializes the clipboard data, shifts the items
 * relative to the current selection, adds them through an undoable command and then selects them.
 */
using System.Linq;
using System.Windows;
using TalbeRia.Controls.Diagrams.Serialization;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using Splat;

namespace TalbeRia.Controls.Diagrams.Tools;

public class CopyPasteTool : ToolBase, ICopyPasteTool
{
    /// <summary>
    /// Shift added to the paste target, so a paste over a selected item lands 10 units right of it
    /// and 10 units down.
    /// </summary>
    private static readonly Vector Offset = new(10, 10);

    private ICompositeDiagramItem Selection => _graph.SelectionService.Selection;

    /// <summary>
    /// Cut.
    /// </summary>
    public void Cut()
    {
        var selection = Selection;
        if (selection is null || selection.Count is 0)
            return;

        IItemSerializationContext context = new XmlItemSerializationContext(_graph.ItemFactory, _graph.SymbolFactory);
        Clipboard.SetDataObject(context.Serialize(selection));

        // The command is added rather than executed because the removal happens directly below.
        // Undo calls AddItems with the same array to put the items back.
        _graph.UndoRedoService.Add(new UndoableDelegateCommand<IDiagramItem[]>(
            "Cut", selection.ToArray(), RemoveItems, AddItems));

        _graph.RemoveItems(selection.ToArray());
    }
    
    /// <summary>
    /// Copy.
    /// </summary>
    public void Copy()
    {
        var selection = Selection;
        if (selection is null || selection.Count is 0)
            return;

        IItemSerializationContext context = new XmlItemSerializationContext(_graph.ItemFactory, _graph.SymbolFactory);
        Clipboard.SetDataObject(context.Serialize(selection));
    }
    
    /// <summary>
    /// Paste.
    /// </summary>
    public void Paste()
    {
        var data = Clipboard.GetDataObject();
        if (data is null)
            return;

        IItemSerializationContext context = new XmlItemSerializationContext(_graph.ItemFactory, _graph.SymbolFactory);
        // Clipboard data that does not deserialize to a non-empty composite item ends the paste
        // without any change.
        var items = context.Deserialize(data) as ICompositeDiagramItem;
        if (items is null || items.Count == 0)
            return;

        MoveToMousePoint(items);
        var source = items.ToArray();

        // Execute is what adds the pasted items here, through AddItems, since nothing else in
        // Paste adds them. Undo removes them again through RemoveItems.
        _graph.UndoRedoService.Execute(new UndoableDelegateCommand<IDiagramItem[]>(
            "Paste", source, AddItems, RemoveItems));

        _graph.SelectionService.SelectMany(source);
    }

    private void AddItems(IDiagramItem[] items)
    {
        foreach (var item in items)
            _graph.AddItem(item);
    }

    private void RemoveItems(IDiagramItem[] items)
    {
        _graph.RemoveItems(items);
    }

    private void MoveToMousePoint(ICompositeDiagramItem item)
    {
        // The target is the current selection's position plus Offset, or Offset alone when nothing
        // is selected. For example, a selection at (100, 50) gives (110, 60). This runs before
        // Paste selects the new items, so it reads the previous selection.
        var destination = Offset + (_graph.SelectionService.Selection.Count > 0 ?
            _graph.SelectionService.Selection.Position.ToNative() : new Point());
        
        var cmd = _graph.ManipulationService.CreateMoveCommand(item, destination.FromNative(), false, true);
        cmd.Execute();
    }
}
