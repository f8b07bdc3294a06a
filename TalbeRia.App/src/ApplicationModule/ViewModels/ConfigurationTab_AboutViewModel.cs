using Prism.Events;
using TalbeRia.App.Infrastructure;
using Prism.Mvvm;
using System;
using TalbeRia.Controls.Diagrams;
using System.Globalization;
using TalbeRia.App.Model;
using System.Linq;
using Prism.Regions;
using MSINet;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// Settings Tab view model that encapsulates About module settings.
    /// Part of ApplicationConfigurationDialog.
    /// </summary>
    public class ConfigurationTab_AboutViewModel : BindableBase, IApplicationSettingsInteractionRequestAware
    {
        #region Private Members
        private bool showWelcomeScreen;
        #endregion

        #region Properties
        /// <summary>
        /// Edited copy of the request flag; it is written back only in StoreUserChanges.
        /// </summary>
        public bool ShowWelcomeScreen
        {
            get { return this.showWelcomeScreen; } set { this.SetProperty(ref showWelcomeScreen, value, nameof(ShowWelcomeScreen)); }
        }
        #endregion

        #region IApplicationSettingsInteractionRequestAware implmenetation
        /// <inheritdoc />
        public void ConfigureFromRequest(ApplicationSettingsInteractionRequest request)
        {
            this.ShowWelcomeScreen = request.ShowWelcomeScreen;
        }

        /// <inheritdoc />
        public void StoreUserChanges(ApplicationSettingsInteractionRequest request)
        {
            request.ShowWelcomeScreen = this.ShowWelcomeScreen;
        }
        #endregion
    }

    /// <summary>
    /// Settings Tab view model that encapsulates General settings.
    /// Part of ApplicationConfigurationDialog.
    /// </summary>
    public class ConfigurationTab_GeneralViewModel : BindableBase, IApplicationSettingsInteractionRequestAware
    {
        #region Static Members
        /// <summary>
        /// Exactly one entry is marked default; a request with no display language selects it.
        /// </summary>
        private static Language[] availableLanguages = new[]{
            new Language(new CultureInfo("en"), true),
            new Language(new CultureInfo("de")),
            new Language(new CultureInfo("es")),
            new Language(new CultureInfo("fr")),
            new Language(new CultureInfo("it"))
        };
        #endregion

        #region Private Members
        private Language selectedLanguage;
        private string selectedFont;
        private Unit displayUnit;
        private float arrowKeyMovement;
        private float shiftArrowKeyMovement;
        private bool isShiftModeEnabled;
        private bool isErrorReportingEnabled;
        private bool isDiagnosticReportingEnabled;
        private bool oversetIndicatorsEnabled;
        private System.Drawing.FontFamily defaultFontFamily;
        #endregion

        #region Properties
        public Language[] AvailableLanguages
        {
            get { return availableLanguages; }
        }

        public Language SelectedLanguage
        {
            get { return this.selectedLanguage; }
            set { this.SetProperty(ref selectedLanguage, value, nameof(SelectedLanguage)); }
        }

        public string SelectedFont
        {
            get { return this.selectedFont; }
            set { this.SetProperty(ref selectedFont, value, nameof(SelectedFont)); }
        }

        /// <summary>
        /// Gets and sets the preferred measurement unit to display dimensions.
        /// </summary>
        public Unit DisplayUnit
        {
            get { return this.displayUnit; }
            set { this.SetProperty(ref displayUnit, value, nameof(DisplayUnit)); }
        }

        /// <summary>
        /// Gets and sets the pixel increment to move object arrow keys.
        /// </summary>
        public float ArrowKeyMovement
        {
            get { return this.arrowKeyMovement; }
            set { this.SetProperty(ref arrowKeyMovement, value, nameof(ArrowKeyMovement)); }
        }

        /// <summary>
        /// Gets and sets the pixel increment when using arrow keys along with
        /// the shift key.
        /// </summary>
        public float ShiftArrowKeyMovement
        {
            get { return this.shiftArrowKeyMovement; }
            set { this.SetProperty(ref shiftArrowKeyMovement, value, nameof(ShiftArrowKeyMovement)); }
        }

        /// <summary>
        /// Gets and sets a value that controls if shift arrow key is enabled.
        /// </summary>
        public bool IsShiftModeEnabled
        {
            get { return this.isShiftModeEnabled; }
            set { this.SetProperty(ref isShiftModeEnabled, value, nameof(IsShiftModeEnabled)); }
        }

        /// <summary>
        /// Gets and sets a value that controls if error reporting is enabled.
        /// </summary>
        public bool IsErrorReportingEnabled
        {
            get { return this.isErrorReportingEnabled; }
            set { this.SetProperty(ref isErrorReportingEnabled, value, nameof(IsErrorReportingEnabled)); }
        }

        /// <summary>
        /// Gets and sets a value that controls if usage diagnostic is enabled.
        /// </summary>
        public bool IsDiagnosticReportingEnabled
        {
            get { return this.isDiagnosticReportingEnabled; }
            set { this.SetProperty(ref isDiagnosticReportingEnabled, value, nameof(IsDiagnosticReportingEnabled)); }
        }

        /// <summary>
        /// Gets and sets a value that controls if overset indicators should be drawn when changing variables.
        /// </summary>
        public bool OversetIndicatorsEnabled
        {
            get { return this.oversetIndicatorsEnabled; }
            set { this.SetProperty(ref oversetIndicatorsEnabled, value, nameof(OversetIndicatorsEnabled)); }
        }

        /// <summary>
        /// Gets and sets the default font family.
        /// </summary>
        public System.Drawing.FontFamily DefaultFontFamily
        {
            get { return this.defaultFontFamily; }
            set
            {
                // The field is assigned without a change check, and the name is copied into
                // SelectedFont, so DefaultFontFamily must not be null.
                this.defaultFontFamily = value;
                this.SelectedFont = defaultFontFamily.Name;
                this.RaisePropertyChanged(nameof(DefaultFontFamily));
            }
        }
        #endregion

        #region IApplicationSettingsInteractionRequestAware
        /// <inheritdoc />
        public void ConfigureFromRequest(ApplicationSettingsInteractionRequest request)
        {
            DisplayUnit = request.DisplayUnit;
            ArrowKeyMovement = request.ArrowKeyMovementIncrement;
            ShiftArrowKeyMovement = request.ShiftKeyMovementIncrement;
            // A NaN shift increment means shift nudging is switched off.
            IsShiftModeEnabled = !float.IsNaN(request.ShiftKeyMovementIncrement);
            IsErrorReportingEnabled = request.IsErrorReportingEnabled;
            IsDiagnosticReportingEnabled = request.IsDiagnosticsEnabled;
            OversetIndicatorsEnabled = request.OversetIndicatorsEnabled;

            // SingleOrDefault gives null for a stored language code that is not listed, and
            // StoreUserChanges then throws on the null selection.
            SelectedLanguage = request.DisplayLanguage != null
                ? availableLanguages.SingleOrDefault(c => c.Culture.TwoLetterISOLanguageName == request.DisplayLanguage) // select the one that is set
                : availableLanguages.SingleOrDefault(c => c.IsDefault); // select default

            try
            {
                // With no stored font, Arial is used when it is installed; otherwise the font
                // stays unset.
                if (string.IsNullOrEmpty(request.DefaultFont))
                {
                    var arial = System.Drawing.FontFamily.Families.FirstOrDefault(x => x.Name == "Arial");

                    if (arial != null)
                    {
                        this.DefaultFontFamily = arial;
                    }
                }
                else if (System.Drawing.FontFamily.Families.FirstOrDefault(x => x.Name == request.DefaultFont) != null)
                {
                    // Any font lookup failure is swallowed and the font setting left as it was.
                    this.DefaultFontFamily = new System.Drawing.FontFamily(request.DefaultFont);
                }
            }
            catch (Exception)
            {
                // Do not configure font.
            }
        }

        /// <inheritdoc />
        public void StoreUserChanges(ApplicationSettingsInteractionRequest request)
        {
            request.DisplayUnit = DisplayUnit;
            request.ArrowKeyMovementIncrement = arrowKeyMovement;
            // Disabling shift mode stores NaN, which ConfigureFromRequest reads back as disabled.
            request.ShiftKeyMovementIncrement = this.isShiftModeEnabled ? shiftArrowKeyMovement : float.NaN;
            request.IsErrorReportingEnabled = this.IsErrorReportingEnabled;
            request.IsDiagnosticsEnabled = this.IsDiagnosticReportingEnabled;

            // Everything is in the configuration tab for labels, but the settings 
            // are stored in the Settings.sys file rather than the device / label file.
            request.OversetIndicatorsEnabled = this.oversetIndicatorsEnabled;
            // The default language is stored as null, so the base culture applies.
            request.DisplayLanguage = !this.selectedLanguage.IsDefault ? this.selectedLanguage.Culture.TwoLetterISOLanguageName : null; // The request's display language is null if to use base culture;
            // Stores the font name, which ConfigureFromRequest matches against installed family
            // names.
            request.DefaultFont = this.SelectedFont;
        }
        #endregion
    }

    /// <summary>
    /// Settings Tab view model that encapsulates Printers settings.
    /// Part of ApplicationConfigurationDialog.
    /// </summary>
    public class ConfigurationTab_PrintersViewModel : BindableBase, IApplicationSettingsInteractionRequestAware
    {
        #region Private Members
        private TalbeRia.Infrastructure.Model.IPrinterSettingsContext storedContext;
        private TalbeRia.Infrastructure.Model.IPrinterSettingsContext printerContext;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationTab_PrintersViewModel" />.
        /// </summary>
        public ConfigurationTab_PrintersViewModel(TalbeRia.Infrastructure.Model.IPrinterSettingsContext printerContext, IRegionManager regionManager)
        {
            // The injected context holds the committed printer; edits go to a separate copy held
            // in Context.
            this.storedContext = printerContext;
            RegionManager = regionManager.CreateRegionManager();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The region manager of the tab's PrinterSettingsRegion, apart from the printer pickers'.
        /// </summary>
        public IRegionManager RegionManager { get; }

        /// <summary>
        /// Gets or sets the printer configuration context.
        /// </summary>
        public TalbeRia.Infrastructure.Model.IPrinterSettingsContext Context
        {
            get { return this.printerContext; }
            set { this.SetProperty(ref printerContext, value, nameof(Context)); }
        }
        #endregion

        #region IApplicationSettingsInteractionRequestAware
        /// <inheritdoc />
        public void ConfigureFromRequest(ApplicationSettingsInteractionRequest request)
        {
            // Keep a copy of the the job that was stored for restore purposes.
            Context = new TalbeRia.Infrastructure.Model.PrinterSettingsContext(this.storedContext.SelectedPrinter);
        }

        /// <inheritdoc />
        public void StoreUserChanges(ApplicationSettingsInteractionRequest request)
        {
            // Null when no printer is selected.
            request.SelectedPrinter = this.Context?.SelectedPrinter?.FullName;

            // save to the selected printer settings
            this.storedContext.SelectedPrinter = this.Context.SelectedPrinter;
        }
        #endregion
    }
}
