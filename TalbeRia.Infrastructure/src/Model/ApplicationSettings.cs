/*
 * Stores display, printer, keyboard-nudge, reporting and update options as one value. Instances
 * come only from the static Default or from the nested builder, whose Set methods write into one
 * private instance that Build hands out. The operators, both Equals overloads and the static
 * ApplicationSettingsEquals share one member-by-member comparison, so settings from any
 * IApplicationSettings implementation can be compared. GetHashCode mixes those same members.
 */
using TalbeRia.Controls.Diagrams;
using TalbeRia.Infrastructure.Updates;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Immutable settings value: properties have private setters and are set only through
    /// ApplicationSettingsBuilder.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings, IEquatable<IApplicationSettings>
    {
        /// <summary>
        /// Fallback values, the same as the attribute defaults.
        /// </summary>
        private static readonly ApplicationSettings defaultSettings = new ApplicationSettings
        {
            ShowWelcomeScreen = true,
            OversetIndicatorsEnabled = true,
            UpdateChannel = "stable",
            DisplayUnit = Unit.Imperial,
            ArrowKeyMovementIncrement = 6,
            ShiftKeyMovementIncrement = 12,
            IsErrorReportingEnabled = true,
            IsDiagnosticsEnabled = true,
            DefaultFont = "Arial"
        };

        /// <summary>
        /// Private so that instances come only from the static initializer and the nested builder;
        /// a new instance holds CLR defaults, not the values in defaultSettings.
        /// </summary>
        private ApplicationSettings() { }

        /// <summary>
        /// Returns the one shared instance on every access, not a copy; to change a few values,
        /// start a builder with CopyFrom(ApplicationSettings.Default).
        /// </summary>
        public static ApplicationSettings Default => defaultSettings;

        /// <summary>
        /// Populate makes Json.NET fill a missing key with the DefaultValue attribute, so older
        /// settings files still load with these values.
        /// </summary>
        [DefaultValue(Unit.Imperial), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Unit DisplayUnit { get; private set; }

        /// <summary>
        /// SelectedPrinter, SavedLabelsLocation and DisplayLanguage have no attribute default and
        /// are null in Default.
        /// </summary>
        public string SelectedPrinter { get; private set; }

        public string SavedLabelsLocation { get; private set; }

        public string DisplayLanguage { get; private set; }

        /// <summary>
        /// No DefaultValue attribute here, so the Arial fallback exists only in Default.
        /// </summary>
        public string DefaultFont { get; private set; }

        /// <summary>
        /// Float increments, so a file without this key loads 6, and one without the Shift key
        /// loads 12; the builder stores any value, negative or NaN included.
        /// </summary>
        [DefaultValue(6f), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public float ArrowKeyMovementIncrement { get; private set; }

        [DefaultValue(12f), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public float ShiftKeyMovementIncrement { get; private set; }

        /// <summary>
        /// All four flags default to true in both the attributes and Default, so the two sources
        /// agree.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool ShowWelcomeScreen { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool IsErrorReportingEnabled { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool IsDiagnosticsEnabled { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool OversetIndicatorsEnabled { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue("stable")]
        public string UpdateChannel { get; private set; }

        /// <summary>
        /// Holds a type name string rather than a checker object; the builder fills it from either
        /// a checker or a string.
        /// </summary>
        public string UpdateChecker { get; private set; }

        /// <summary>
        /// Operators compare member values, not references, through ApplicationSettingsEquals.
        /// </summary>
        public static bool operator ==(ApplicationSettings a, ApplicationSettings b) => ApplicationSettingsEquals(a, b);
        /// <summary>
        /// Negates ==, so two null operands give false and one null operand gives true.
        /// </summary>
        public static bool operator !=(ApplicationSettings a, ApplicationSettings b) => !(a == b);

        /// <summary>
        /// A non-ApplicationSettings argument becomes null and compares unequal.
        /// </summary>
        public override bool Equals(object obj) => this.Equals(obj as ApplicationSettings);

        /// <summary>
        /// Accepts any IApplicationSettings implementation, so a different class carrying the same
        /// member values compares equal.
        /// </summary>
        public bool Equals(IApplicationSettings other) => ApplicationSettingsEquals(this, other);

        public override int GetHashCode()
        {
            // XOR of member hashes; members compared in ApplicationSettingsEquals all take part,
            // so equal settings give equal hashes.
            return DisplayUnit.GetHashCode()
                ^ (SelectedPrinter?.GetHashCode() ?? 0)
                ^ (SavedLabelsLocation?.GetHashCode() ?? 0)
                ^ (DisplayLanguage?.GetHashCode() ?? 0)
                ^ ArrowKeyMovementIncrement.GetHashCode()
                ^ ShiftKeyMovementIncrement.GetHashCode()
                ^ ShowWelcomeScreen.GetHashCode()
                ^ IsErrorReportingEnabled.GetHashCode()
                ^ IsDiagnosticsEnabled.GetHashCode()
                ^ (DefaultFont?.GetHashCode() ?? 0)
                ^ OversetIndicatorsEnabled.GetHashCode()
                ^ (UpdateChannel?.GetHashCode() ?? 0)
                ^ (UpdateChecker?.GetHashCode() ?? 1);
        }

        /// <summary>
        /// Strings are compared with string ==, which is ordinal and case-sensitive: an
        /// UpdateChannel of "Stable" against "stable" makes the result false. The checks run in the
        /// order written and stop at the first mismatch.
        /// </summary>
        public static bool ApplicationSettingsEquals(IApplicationSettings value1, IApplicationSettings value2)
        {
            // Arguments are interface-typed, so this is a reference comparison and covers both
            // being null.
            if (value1 == value2)
                return true;
            // Only one side can be null here, since the both-null case already returned true
            // above.
            if (value1 == null || value2 == null)
                return false;
            // Float members count NaN as equal to NaN, which plain == does not, keeping Equals
            // reflexive for NaN increments.
            return
                value1.DisplayUnit == value2.DisplayUnit &&
                value1.SelectedPrinter == value2.SelectedPrinter &&
                value1.SavedLabelsLocation == value2.SavedLabelsLocation &&
                value1.DisplayLanguage == value2.DisplayLanguage &&
                (value1.ArrowKeyMovementIncrement == value2.ArrowKeyMovementIncrement || (float.IsNaN(value1.ArrowKeyMovementIncrement) && float.IsNaN(value2.ArrowKeyMovementIncrement))) &&
                (value1.ShiftKeyMovementIncrement == value2.ShiftKeyMovementIncrement || (float.IsNaN(value1.ShiftKeyMovementIncrement) && float.IsNaN(value2.ShiftKeyMovementIncrement))) &&
                value1.ShowWelcomeScreen == value2.ShowWelcomeScreen &&
                value1.IsErrorReportingEnabled == value2.IsErrorReportingEnabled &&
                value1.IsDiagnosticsEnabled == value2.IsDiagnosticsEnabled &&
                value1.OversetIndicatorsEnabled == value2.OversetIndicatorsEnabled &&
                value1.DefaultFont == value2.DefaultFont &&
                value1.UpdateChannel == value2.UpdateChannel &&
                value1.UpdateChecker == value2.UpdateChecker;
        }

        /// <summary>
        /// Mutates a single instance; Build returns that same object, so later Set calls also
        /// change settings already built.
        /// </summary>
        public class ApplicationSettingsBuilder : IApplicationSettingsBuilder
        {
            /// <summary>
            /// The single instance that every Set method writes into and Build returns.
            /// </summary>
            private ApplicationSettings settings;

            public ApplicationSettingsBuilder()
            {
                // Starts from CLR defaults, so Build without any Set call gives ShowWelcomeScreen
                // false, both increments 0, null strings and the zero value of Unit, unlike
                // Default.
                settings = new ApplicationSettings();
            }

            /// <summary>
            /// Copies every member, including UpdateChecker as its stored string; throws if other
            /// is null.
            /// </summary>
            public IApplicationSettingsBuilder CopyFrom(IApplicationSettings other)
            {
                // Each setter writes a separate member, so the order of these calls does not
                // affect the result.
                SetArrowKeyMovementIncrement(other.ArrowKeyMovementIncrement);
                SetDisplayUnit(other.DisplayUnit);
                SetDisplayLanguage(other.DisplayLanguage);
                SetSelectedPrinter(other.SelectedPrinter);
                SetSavedLabelsLocation(other.SavedLabelsLocation);
                SetShiftKeyMovementIncrement(other.ShiftKeyMovementIncrement);
                SetShowWelcomeScreen(other.ShowWelcomeScreen);
                SetIsErrorReportingEnabled(other.IsErrorReportingEnabled);
                SetIsDiagnosticsEnabled(other.IsDiagnosticsEnabled);
                SetOversetIndicatorsEnabled(other.OversetIndicatorsEnabled);
                SetDefaultFont(other.DefaultFont);
                SetUpdateChannel(other.UpdateChannel);
                // other.UpdateChecker is a string, so this binds to the string overload and keeps
                // the name unchanged rather than taking the name of a type.
                SetUpdateChecker(other.UpdateChecker);
                return this;
            }

            /// <summary>
            /// Every Set method returns the builder itself, so calls chain, for example new
            /// ApplicationSettingsBuilder().SetDisplayUnit(unit).SetDefaultFont(font).Build().
            /// </summary>
            public IApplicationSettingsBuilder SetSelectedPrinter(string printer)
            {
                settings.SelectedPrinter = printer;
                return this;
            }

            public IApplicationSettingsBuilder SetSavedLabelsLocation(string location)
            {
                settings.SavedLabelsLocation = location;
                return this;
            }

            public IApplicationSettingsBuilder SetDisplayUnit(Unit unit)
            {
                settings.DisplayUnit = unit;
                return this;
            }

            public IApplicationSettingsBuilder SetDefaultFont(string font)
            {
                settings.DefaultFont = font;
                return this;
            }

            public IApplicationSettingsBuilder SetDisplayLanguage(string displayLanguage)
            {
                settings.DisplayLanguage = displayLanguage;
                return this;
            }

            public IApplicationSettingsBuilder SetArrowKeyMovementIncrement(float value)
            {
                settings.ArrowKeyMovementIncrement = value;
                return this;
            }

            public IApplicationSettingsBuilder SetShiftKeyMovementIncrement(float value)
            {
                settings.ShiftKeyMovementIncrement = value;
                return this;
            }

            public IApplicationSettingsBuilder SetShowWelcomeScreen(bool value)
            {
                settings.ShowWelcomeScreen = value;
                return this;
            }

            public IApplicationSettingsBuilder SetIsErrorReportingEnabled(bool value)
            {
                settings.IsErrorReportingEnabled = value;
                return this;
            }

            public IApplicationSettingsBuilder SetIsDiagnosticsEnabled(bool value)
            {
                settings.IsDiagnosticsEnabled = value;
                return this;
            }

            public IApplicationSettingsBuilder SetOversetIndicatorsEnabled(bool value)
            {
                settings.OversetIndicatorsEnabled = value;
                return this;
            }

            /// <summary>
            /// A null or any other channel string is stored as given; no value is checked here.
            /// </summary>
            public IApplicationSettingsBuilder SetUpdateChannel(string channel)
            {
                settings.UpdateChannel = channel;
                return this;
            }

            /// <summary>
            /// For a checker instance of class X, the stored value is "X" without its namespace.
            /// </summary>
            public IApplicationSettingsBuilder SetUpdateChecker(IUpdateChecker checker)
            {
                // Stores only the checker's type name, or null for a null checker.
                settings.UpdateChecker = checker?.GetType().Name;
                return this;
            }

            public IApplicationSettingsBuilder SetUpdateChecker(string checker)
            {
                settings.UpdateChecker = checker;
                return this;
            }

            /// <summary>
            /// Two Build calls on one builder return the same object, so they pass the reference
            /// check in ApplicationSettingsEquals at once.
            /// </summary>
            public IApplicationSettings Build()
            {
                return settings;
            }
        }
    }
}
