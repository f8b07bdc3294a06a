using TalbeRia.Infrastructure.Model;
using System;
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Provides arguments for print events
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class PrintEventArgs : EventArgs
    {
        /// <summary>
        /// The ticket
        /// </summary>
        private PrintTicket _ticket;

        /// <summary>
        /// The printer
        /// </summary>
        private IxtaVexSuitePrinter _printer;

        /// <summary>
        /// The page range
        /// </summary>
        private PageRange? _pageRange;

        /// <summary>
        /// The document name
        /// </summary>
        private string _documentName;

        /// <summary>
        /// The print callback
        /// </summary>
        private Action<Task> _printCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintEventArgs"/> class.
        /// </summary>
        /// <param name="ticket">The ticket.</param>
        /// <param name="printer">The printer.</param>
        /// <param name="documentName">Name of the document.</param>
        /// <param name="printCallback">The print callback.</param>
        /// <param name="range">The range.</param>
        public PrintEventArgs(PrintTicket ticket, IxtaVexSuitePrinter printer, string documentName, Action<Task> printCallback, PageRange? range = null)
        {
            _ticket = ticket;
            _printer = printer;
            // A null range means no page range was given, so the handler decides which pages to
            // print; the parameter defaults to null when the caller omits it.
            _pageRange = range;
            _documentName = documentName;
            // The callback is stored rather than run here because no print task exists yet; the
            // handler starts printing first and then hands the task back through PrintCalled.
            _printCallback = printCallback;
        }

        /// <summary>
        /// Gets the ticket.
        /// </summary>
        /// <value>
        /// The ticket.
        /// </value>
        public PrintTicket Ticket => _ticket;

        /// <summary>
        /// Gets the printer.
        /// </summary>
        /// <value>
        /// The printer.
        /// </value>
        public IxtaVexSuitePrinter Printer => _printer;

        /// <summary>
        /// Gets the page range.
        /// </summary>
        /// <value>
        /// The page range.
        /// </value>
        public PageRange? PageRange => _pageRange;

        /// <summary>
        /// Gets the name of the document.
        /// </summary>
        /// <value>
        /// The name of the document.
        /// </value>
        public string DocumentName => _documentName;

        /// <summary>
        /// Callbacks for when the print operation has been called and the associated task has been created.
        /// </summary>
        /// <param name="printTask">The print task.</param>
        public void PrintCalled(Task printTask)
        {
            // The callback may be null, in which case reporting the print task does nothing; it
            // runs on the caller's thread once for each call, so calling this twice passes back
            // two tasks.
            _printCallback?.Invoke(printTask);
        }
    }
}
