using System;
using TalbeRia.Controls.Diagrams;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Describes the possible application settings.
    /// </summary>
    public interface IApplicationSettings : IEquatable<IApplicationSettings>
    {
        /// <summary>
        /// Gets the name of the selected printer.
        /// </summary>
        string SelectedPrinter { get; }

        /// <summary>
        /// Gets the path where new labels are saved by default.
        /// </summary>
        string SavedLabelsLocation { get; }

        /// <summary>
        /// Gets the language displayed in the application.
        /// </summary>
        string DisplayLanguage { get; }

        /// <summary>
        /// Gets the unit used to display size values.
        /// </summary>
        Unit DisplayUnit { get; }

        /// <summary>
        /// Gets the movement increment (in millimeters) when using the cursor keys are used.
        /// </summary>
        float ArrowKeyMovementIncrement { get; }

        /// <summary>
        /// Gets the movement increment (in millimeters) when using the cursor keys while the shitf key is pressed.
        /// </summary>
        float ShiftKeyMovementIncrement { get; }

        /// <summary>
        /// Gets whether the welcome screen is shown when TalbeRia is opened.
        /// </summary>
        bool ShowWelcomeScreen { get; }
        /// <summary>
        /// Gets whether error reports are generated automatically. The builder sets this through
        /// SetIsErrorReportingEnabled; like every other value here it is read-only, so changing it
        /// means building a new settings instance and passing it to the settings service.
        /// </summary>
        bool IsErrorReportingEnabled { get; }
        /// <summary>
        /// Gets whether diagnostics are tracked. This is set through SetIsDiagnosticsEnabled and is
        /// separate from error reporting, so either one can be switched on without the other.
        /// </summary>
        bool IsDiagnosticsEnabled { get; }
        /// <summary>
        /// Gets whether overset indicators are shown in the label editor. The value is stored with
        /// the other settings and set through SetOversetIndicatorsEnabled; this interface only
        /// reads it.
        /// </summary>
        bool OversetIndicatorsEnabled { get; }

        /// <summary>
        /// Gets the selected update channel.
        /// </summary>
        string UpdateChannel { get; }

        /// <summary>
        /// Gets the name of the update checking for which to check.
        /// </summary>
        string UpdateChecker { get; }
        /// <summary>
        /// Gets the name of the font family used by default in certain operations of the
        /// application. It is stored as a plain string rather than a font object, so a family that
        /// is not installed can still be held here; SetDefaultFont writes it.
        /// </summary>
        string DefaultFont { get; }
    }

    /// <summary>
    /// Implements the "builder" pattern for immutable application settings.
    /// </summary>
    /// <seealso cref="TalbeRia.Infrastructure.Model.IApplicationSettings" />
    public interface IApplicationSettingsBuilder
    {
        /// <summary>
        /// Copies the values from another instance.
        /// </summary>
        /// <param name="other">The instance from which the values are taken.</param>
        IApplicationSettingsBuilder CopyFrom(IApplicationSettings other);

        /// <summary>
        /// Sets the selected printer.
        /// </summary>
        /// <param name="printer">The printer.</param>
        /// <returns></returns>
        IApplicationSettingsBuilder SetSelectedPrinter(string printer);

        /// <summary>
        /// Sets the saved labels location.
        /// </summary>
        /// <param name="location">The location to save label files to.</param>
        /// <returns></returns>
        IApplicationSettingsBuilder SetSavedLabelsLocation(string location);

        /// <summary>
        /// Sets the display unit.
        /// </summary>
        /// <param name="unit">The unit that shall be used to display sizes.</param>
        /// <returns></returns>
        IApplicationSettingsBuilder SetDisplayUnit(Unit unit);

        /// <summary>
        /// Sets the display language.
        /// </summary>
        /// <param name="displayLanguage">The key of the culture the application language will be set to.</param>
        IApplicationSettingsBuilder SetDisplayLanguage(string displayLanguage);

        /// <summary>
        /// Sets the arrow key movement increment.
        /// </summary>
        /// <param name="value">The movement distance in millimeter.</param>
        IApplicationSettingsBuilder SetArrowKeyMovementIncrement(float value);

        /// <summary>
        /// Sets the shift key movement increment.
        /// </summary>
        /// <param name="value">The movement distance in millimeter.</param>
        IApplicationSettingsBuilder SetShiftKeyMovementIncrement(float value);

        /// <summary>
        /// Sets whether the welcome screen is displayed automatically, when TalbeRia is opened.
        /// </summary>
        /// <param name="value">True if the screen should be displayed; otherwise false.</param>
        IApplicationSettingsBuilder SetShowWelcomeScreen(bool value);

        /// <summary>
        /// Sets whether error reports are generated automatically.
        /// </summary>
        /// <param name="value">true if error reports are generated automatically; otherwise false.</param>
        IApplicationSettingsBuilder SetIsErrorReportingEnabled(bool value);

        /// <summary>
        /// Sets whether diagnostics are enabled.
        /// </summary>
        /// <param name="value">true if diagnostic reports should be tracked; otherwise false.</param>
        IApplicationSettingsBuilder SetIsDiagnosticsEnabled(bool value);

        /// <summary>
        /// Sets whether overset indicators are enabled in the label editor.
        /// </summary>
        /// <param name="value">true if overset indicators should be used; otherwise false.</param>
        IApplicationSettingsBuilder SetOversetIndicatorsEnabled(bool value);

        /// <summary>
        /// Sets the default font family being used in certain operations of the application.
        /// </summary>
        /// <param name="fontFamilty">The font family.</param>
        IApplicationSettingsBuilder SetDefaultFont(string fontFamilty);

        /// <summary>
        /// Sets the update channel to use when checking for updates.
        /// </summary>
        /// <param name="channel">The <see cref="IUpdateChannel"/> that should be used.</param>
        IApplicationSettingsBuilder SetUpdateChannel(string channel);

        /// <summary>
        /// Sets the update checker to use when checking for updates.
        /// </summary>
        /// <param name="checker">The <see cref="IUpdateChecker"/> that should be used.</param>
        IApplicationSettingsBuilder SetUpdateChecker(string checker);

        /// <summary>
        /// Builds and returns the new settings.
        /// </summary>
        IApplicationSettings Build();
    }
}
