/*
 * Settings object that is also a Prism Confirmation, so it can travel through an interaction
 * request to the settings dialog and carry values back. The nested builder fills one working
 * instance through chained setters, either one at a time or all at once with CopyFrom, and Build
 * hands out that same instance. Equality against another settings object is delegated to
 * ApplicationSettings.ApplicationSettingsEquals through the explicit IEquatable implementation.
 */
using System;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Infrastructure.Model;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.App.ApplicationModule
{
    /// <summary>
    /// This class serves as the carrier for the <see cref="ApplicationSettingsView" /> view to be opened as a dialog.
    /// </summary>
    public class ApplicationSettingsInteractionRequest : Confirmation, IApplicationSettings, IEquatable<IApplicationSettings>
    {
        /// <summary>
        /// A helper class for building <see cref="ApplicationSettingsInteractionRequest" /> objects.
        /// </summary>
        public class ApplicationSettingsInteractionRequestBuilder : IApplicationSettingsBuilder
        {
            /// <summary>
            /// The single object every setter writes to; it is created once in the constructor and
            /// never replaced, so all calls on one builder act on the same settings.
            /// </summary>
            private readonly ApplicationSettingsInteractionRequest _workingInstance;

            public ApplicationSettingsInteractionRequestBuilder(string title)
            {
                // Only the title is set here; every other property keeps its type default (null,
                // false or 0) until a setter runs.
                this._workingInstance = new ApplicationSettingsInteractionRequest() { Title = title };
            }

            /// <summary>
            /// Copies thirteen values from other through the builder's own setters and returns this
            /// for further chaining; StartViewIndex is not among them, so it keeps whatever the
            /// working instance already holds. Strings are assigned by reference, and a null other
            /// throws at the first property read.
            /// </summary>
            public IApplicationSettingsBuilder CopyFrom(IApplicationSettings other)
            {
                this.SetArrowKeyMovementIncrement(other.ArrowKeyMovementIncrement);
                this.SetDisplayUnit(other.DisplayUnit);
                this.SetSelectedPrinter(other.SelectedPrinter);
                this.SetSavedLabelsLocation(other.SavedLabelsLocation);
                this.SetShiftKeyMovementIncrement(other.ShiftKeyMovementIncrement);
                this.SetShowWelcomeScreen(other.ShowWelcomeScreen);
                this.SetIsErrorReportingEnabled(other.IsErrorReportingEnabled);
                this.SetIsDiagnosticsEnabled(other.IsDiagnosticsEnabled);
                this.SetOversetIndicatorsEnabled(other.OversetIndicatorsEnabled);
                this.SetDisplayLanguage(other.DisplayLanguage);
                this.SetDefaultFont(other.DefaultFont);
                this.SetUpdateChannel(other.UpdateChannel);
                this.SetUpdateChecker(other.UpdateChecker);
                return this;
            }

            /// <summary>
            /// Each setter assigns one property without validation and returns the builder, so
            /// calls chain, e.g. new
            /// ApplicationSettingsInteractionRequestBuilder(title).SetDisplayUnit(unit).SetShowWelcomeScreen(true).Build().
            /// </summary>
            public IApplicationSettingsBuilder SetSelectedPrinter(string printer)
            {
                this._workingInstance.SelectedPrinter = printer;
                return this;
            }

            public IApplicationSettingsBuilder SetSavedLabelsLocation(string location)
            {
                this._workingInstance.SavedLabelsLocation = location;
                return this;
            }

            public IApplicationSettingsBuilder SetDisplayLanguage(string displayLanguage)
            {
                this._workingInstance.DisplayLanguage = displayLanguage;
                return this;
            }

            public IApplicationSettingsBuilder SetDisplayUnit(Unit unit)
            {
                this._workingInstance.DisplayUnit = unit;
                return this;
            }

            public IApplicationSettingsBuilder SetDefaultFont(string font)
            {
                this._workingInstance.DefaultFont = font;
                return this;
            }

            public IApplicationSettingsBuilder SetArrowKeyMovementIncrement(float value)
            {
                this._workingInstance.ArrowKeyMovementIncrement = value;
                return this;
            }

            public IApplicationSettingsBuilder SetShiftKeyMovementIncrement(float value)
            {
                this._workingInstance.ShiftKeyMovementIncrement = value;
                return this;
            }

            public IApplicationSettingsBuilder SetShowWelcomeScreen(bool value)
            {
                this._workingInstance.ShowWelcomeScreen = value;
                return this;
            }

            public IApplicationSettingsBuilder SetIsErrorReportingEnabled(bool value)
            {
                this._workingInstance.IsErrorReportingEnabled = value;
                return this;
            }

            public IApplicationSettingsBuilder SetIsDiagnosticsEnabled(bool value)
            {
                this._workingInstance.IsDiagnosticsEnabled = value;
                return this;
            }

            public IApplicationSettingsBuilder SetOversetIndicatorsEnabled(bool value)
            {
                this._workingInstance.OversetIndicatorsEnabled = value;
                return this;
            }

            public IApplicationSettingsBuilder SetUpdateChannel(string channel)
            {
                this._workingInstance.UpdateChannel = channel;
                return this;
            }

            public IApplicationSettingsBuilder SetUpdateChecker(string checker)
            {
                this._workingInstance.UpdateChecker = checker;
                return this;
            }

            /// <summary>
            /// Returns the working instance itself, not a copy, so calling Build twice yields the
            /// same object, and setters used afterwards change the settings already handed out.
            /// </summary>
            public IApplicationSettings Build()
            {
                return this._workingInstance;
            }
        }

        /// <summary>
        /// Index of the General settings tab within ConfigurationView.xaml.
        /// </summary>
        public static readonly byte GeneralViewIndex = 0;
        /// <summary>
        /// Index of the Printer settings tab within ConfigurationView.xaml.
        /// </summary>
        public static readonly byte PrintersViewIndex = 1;
        /// <summary>
        /// Index of the Label Library settings tab within ConfigurationView.xaml.
        /// </summary>
        public static readonly byte LibraryViewIndex = 2;
        /// <summary>
        /// Index of the Software Updates settings tab within ConfigurationView.xaml.
        /// </summary>
        public static readonly byte UpdatesViewIndex = 3;
        /// <summary>
        /// Index of the About tab within ConfigurationView.xaml.
        /// </summary>
        public static readonly byte AboutViewIndex = 4;

        /// <summary>
        /// The builder never sets this; left alone it is 0, the same value as GeneralViewIndex.
        /// </summary>
        public byte StartViewIndex { get; set; }

        public Unit DisplayUnit { get; set; }

        public float ArrowKeyMovementIncrement { get; set; }

        public float ShiftKeyMovementIncrement { get; set; }

        public string SelectedPrinter { get; set; }

        public string SavedLabelsLocation { get; set; }

        public string DisplayLanguage { get; set; }

        public bool ShowWelcomeScreen { get; set; }

        public bool IsErrorReportingEnabled { get; set; }

        public bool IsDiagnosticsEnabled { get; set; }

        public bool OversetIndicatorsEnabled { get; set; }

        public string UpdateChannel { get; set; }

        public string UpdateChecker { get; set; }

        public string DefaultFont { get; set; }
        /// <summary>
        /// Explicit implementation: it runs only when called through an
        /// IEquatable&lt;IApplicationSettings&gt; reference, while object.Equals and GetHashCode
        /// keep their inherited behaviour.
        /// </summary>
        bool IEquatable<IApplicationSettings>.Equals(IApplicationSettings other)
        {
            return ApplicationSettings.ApplicationSettingsEquals(this, other);
        }
    }
}
