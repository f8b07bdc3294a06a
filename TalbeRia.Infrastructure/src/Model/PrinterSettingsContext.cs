/*
 * Holds the currently selected printer for binding and announces each change through both
 * PropertyChanged and the SelectedPrinterChanged event.
 */
namespace TalbeRia.Infrastructure.Model
{
    using Prism.Mvvm;
    using System;

    public class PrinterSettingsContext : BindableBase, IPrinterSettingsContext
    {
        #region Fields

        private IxtaVexSuitePrinter _selectedPrinter;

        private Action<IxtaVexSuitePrinter> _selectedPrinterChanged;

        #endregion

        #region Constructors

        public PrinterSettingsContext() { }

        public PrinterSettingsContext(IxtaVexSuitePrinter selectedPrinter) {
            // Sets the field directly, so no notification is raised.
            this._selectedPrinter = selectedPrinter;
        }

        #endregion

        #region Events

        public event Action<IxtaVexSuitePrinter> SelectedPrinterChanged
        {
            add => _selectedPrinterChanged += value;
            remove => _selectedPrinterChanged -= value;
        }

        #endregion

        #region Properties

        public IxtaVexSuitePrinter SelectedPrinter
        {
            get => _selectedPrinter;
            set
            {
                // SetProperty returns true only when the new value differs by the default equality
                // comparer, so a printer equal to the current one raises neither notification; the
                // custom event fires after PropertyChanged.
                if (SetProperty(ref _selectedPrinter, value))
                {
                    _selectedPrinterChanged?.Invoke(value);
                }
            }
        }

        #endregion

    }
}
