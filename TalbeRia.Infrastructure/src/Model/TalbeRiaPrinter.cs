using System;
using System.Drawing.Printing;
using System.Printing;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Describes a printer found by the printer management service. Label sizes on this type are in
    /// millimeters and the minimum and maximum media sizes are nullable, so a null bound has to be
    /// handled by any size check instead of being read as zero.
    /// </summary>
    public interface IxtaVexSuitePrinter
    {
        /// <summary>
        /// Gets the name of the printer as disppalyed in the UI.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the printer's model name.
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Gets the printer's full name (model + name).
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets or sets the underlying printer settings.
        /// </summary>
        PrinterSettings Settings { get; set; }

        /// <summary>
        /// Gets the physical minimum width of supported labels in millimeters.
        /// </summary>
        decimal? MinPageMediaWidth { get; }

        /// <summary>
        /// Gets the physical minimum length of supported labels in millimeters.
        /// </summary>
        decimal? MinPageMediaLength { get; }

        /// <summary>
        /// Gets the physical maximum width of supported labels in millimeters.
        /// </summary>
        decimal? MaxPageMediaWidth { get; }

        /// <summary>
        /// Gets the physical maximum length of supported labels in millimeters.
        /// </summary>
        decimal? MaxPageMediaLength { get; }

        /// <summary>
        /// Gets the print queue behind this printer. It comes from System.Printing and sits next to
        /// the System.Drawing.Printing settings above, so the same printer can be driven by both
        /// the WPF and the GDI printing stacks.
        /// </summary>
        PrintQueue Printer { get; }
        
        /// <summary>
        /// Gets the port where the printer can be found.
        /// </summary>
        string Port { get; }

        /// <summary>
        /// Creates a settings object for this printer that can be used with the framework's
        /// own printing code.
        /// </summary>
        /// <param name="template">The template that should be printed.</param>
        /// <param name="copyCount">The number of copies to print.</param>
        PrintTicket CreatePrintTicket(IxtaVexTemplate template, int copyCount);

        /// <summary>
        /// Creates a printer settings object for this printer that can be used with the framework's
        /// </summary>
        /// <returns></returns>
        PrinterSettings CreatePrinterSettings();

        /// <summary>
        /// Restarts the printer.
        /// </summary>
        Task Restart();

        /// <summary>
        /// Queries the status of the printer and returns the printer's status
        /// or a generic error if the status could not be queried.
        /// </summary>
        Task<FentaVelPrinterStatus> QueryStatus();

        /// <summary>
        /// Checks if the printer is connected.
        /// </summary>
        Task<bool> QueryIsConnected();

        /// <summary>
        /// Checks if the specified label is within the printers print area.
        /// </summary>
        /// <param name="template">The label template to check.</param>
        bool IsLabelWithinBounds(IxtaVexTemplate template);
    }

    /// <summary>
    /// Describes the possible states of BRARELIO printers.
    /// </summary>
    public enum FentaVelPrinterStatus : byte 
    {
        /// <summary>
        /// Normal, i.e. NO error.
        /// </summary>
        Normal = 0x00,
        
        /// <summary>
        /// Head is opened (the cover lid is open).
        /// </summary>
        HeadOpened = 0x01,
        
        /// <summary>
        /// Paper, base material or label stock, is jammed.
        /// </summary>
        PaperJam = 0x02,
        
        /// <summary>
        /// Paper jam and head open are both present.
        /// </summary>
        PaperJamAndHeadOpened = 0x03,
        
        /// <summary>
        /// Out of paper.
        /// </summary>
        OutOfPaper = 0x04,
        
        /// <summary>
        /// Out of paper and head open are both present.
        /// </summary>
        OutOfPaperAndHeadOpened = 0x05,
        
        /// <summary>
        /// Out of ribbon.
        /// </summary>
        OutOfRibbon = 0x08,
        
        /// <summary>
        /// Out of ribbon and head open are both present.
        /// </summary>
        OutOfRibbonAndHeadOpened = 0x09,
        
        /// <summary>
        /// Out of ribbon and paper jam are both present.
        /// </summary>
        OutOfRibbonAndPaperJam = 0x0A,
        
        /// <summary>
        /// Out of ribbon, paper jam and head open are all present.
        /// </summary>
        OutOfRibbonPaperJamAndHeadOpened = 0x0B,
        
        /// <summary>
        /// Out of ribbon and out of paper are both present.
        /// </summary>
        OutOfRibbonAndOutOfPaper = 0x0C,
        
        /// <summary>
        /// Out of ribbon, out of paper and head open are all present.
        /// </summary>
        OutOfRibbonOutOfPaperAndHeadOpened = 0x0D,
        
        /// <summary>
        /// Printer has paused by the command of host.
        /// </summary>
        Pause = 0x10,
        
        /// <summary>
        /// Printer is in the processing of printing.
        /// </summary>
        Printing = 0x20,

        /// <summary>
        /// The printer could not be opened.
        /// </summary>
        NotFound = 0x40,

        /// <summary>
        /// No information about the actual error as the printer
        /// status could not be queried correctly.
        /// </summary>
        OtherError = 0x80
    }

    /// <summary>
    /// Describes a label that can be shown, saved and printed. Width and length are in millimeters.
    /// Filename stays null until the label is saved, so a null filename marks a new label rather
    /// than a failure. Length and orientation are changed only through the Try methods, which
    /// return false when the change is refused.
    /// </summary>
    public interface IxtaVexTemplate
    {
        /// <summary>
        /// Gets the diagram document of this label. This returns
        /// an unmodifiable document.
        /// </summary>
        Controls.Diagrams.DiagramDocument DiagramDocument { get; }

        /// <summary>
        /// Gets the actual width of the label represented by this template in millimeters.
        /// </summary>
        decimal ActualWidth { get; }

        /// <summary>
        /// Gets the actual length of the label represented by this template in millimeters.
        /// </summary>
        decimal ActualLength { get; }

        /// <summary>
        /// Gets the page orientation set for printing this label.
        /// </summary>
        PageOrientation Orientation { get; }

        /// <summary>
        /// Gets the type of supply represented by this label.
        /// </summary>
        SupplyType SupplyType { get; }

        /// <summary>
        /// Gets or sets the name of this label as it appears on the screen.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets the file name where this label is saved. This will be <c>null</c> if
        /// the label was newly created and not yet saved.
        /// </summary>
        string Filename { get; }

        /// <summary>
        /// Gets whether this template can actually be saved to the disk.
        /// </summary>
        bool CanSave { get; }

        /// <summary>
        /// Gets whether this template was loaded from the disk or was created from the ground up.
        /// </summary>
        bool IsFromDisk { get; }

        /// <summary>
        /// Saves the label to a specified file on the file system.
        /// </summary>
        /// <param name="filename">The file name to save the label to.</param>
        Task Save(string filename);

        /// <summary>
        /// Checks if the specified file is equal to this template.
        /// </summary>
        /// <param name="filename">The filename of the label to compare to.</param>
        Task<bool> Equals(string filename);

        /// <summary>
        /// Tries to change the length of this label to the specified new value.
        /// </summary>
        /// <param name="newLength">The new length of the label.</param>
        bool TryChangeLength(decimal newLength);

        /// <summary>
        /// Tries to change the orientation of this label to the specified new value.
        /// </summary>
        /// <param name="newOrientation">The new orientation of the label.</param>
        bool TryChangeOrientation(PageOrientation newOrientation);
    }

    /// <summary>
    /// Describes the type of a supply.
    /// </summary>
    public enum SupplyType
    {
        /// <summary>
        /// Continuous supply.
        /// </summary>
        Continuous = 0,

        /// <summary>
        /// Gap between labels.
        /// </summary>
        Gap = 1,

        /// <summary>
        /// Black mark.
        /// </summary>
        BlackMark = 2,

        /// <summary>
        /// Continuous supply cut to a length the label fixes.
        /// </summary>
        Fixed = Continuous,

        /// <summary>
        /// Old template whose label length can be changed.
        /// </summary>
        Static = 3,

        /// <summary>
        /// Old template laid out on ghosted shapes.
        /// </summary>
        Flow = 4,

        /// <summary>
        /// Old template for pharmacy film.
        /// </summary>
        PharmacyFilm = 5,

        /// <summary>
        /// Die-cut labels, told apart by the gap between them (the GHS wizard's single labels).
        /// </summary>
        Die_cut = Gap,

        /// <summary>
        /// Labels on a continuous roll (the GHS wizard's rolls).
        /// </summary>
        Roll = Continuous,

        /// <summary>
        /// A continuous roll whose GHS diamonds are printed in the ribbon's colour, as many as the
        /// label template has.
        /// </summary>
        SelnevelInksConfigurable = Continuous
    }

    /// <summary>
    /// Provides settings for printing.
    /// </summary>
    public interface IPrinterSettingsContext
    {
        /// <summary>
        /// Occurs when the selected printer is changed.
        /// </summary>
        event Action<IxtaVexSuitePrinter> SelectedPrinterChanged;

        /// <summary>
        /// Gets the selected printer.
        /// </summary>
        IxtaVexSuitePrinter SelectedPrinter { get; set;  }
    }
}
