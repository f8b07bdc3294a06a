/*
 * Base for label templates that wrap a diagram document, leaving size, orientation, supply type
 * and saving to subclasses. Unity injects a settings service and an event aggregator through
 * properties, and both feed one non-serialized field in the document graph. That field mirrors
 * whether overset indicators are enabled: setting the service pushes the current value, and each
 * ApplicationSettingsUpdatedEvent pushes the new one.
 */
namespace TalbeRia.Infrastructure.Model
{
    using TalbeRia.Controls.Diagrams;
    using TalbeRia.Core.Diagrams;
    using TalbeRia.Core.Diagrams.Fields;
    using TalbeRia.Infrastructure.Events;
    using Prism.Events;
    using System;
    using System.Printing;
    using System.Threading.Tasks;

    public abstract class LabelTemplateBase : IxtaVexTemplate
    {
        #region Fields

        private readonly DiagramDocument _document;

        private string _title;

        private string _filename;

        /// <summary>
        /// Null until one of the update methods has run.
        /// </summary>
        private Field _oversetIndicators;

        private IAppSettingsService _settingsService;

        private IEventAggregator _eventAggregator;

        #endregion

        #region Constructors

        protected LabelTemplateBase(DiagramDocument document, string filename)
        {
            _document = document;
            _filename = filename;
        }

        #endregion

        #region Properties

        [Unity.Dependency]
        public IAppSettingsService AppSettingsService
        {
            get => _settingsService;
            set
            {
                // Assigning the same instance does nothing; assigning null still runs the update
                // and writes null into the field.
                if(_settingsService == value)
                {
                    return;
                }

                _settingsService = value;

                UpdateOversetIndicatorsField();
            }
        }

        [Unity.Dependency]
        public IEventAggregator EventAggregator
        {
            get => _eventAggregator;
            set
            {
                if(_eventAggregator == value)
                {
                    return;
                }

                // Unsubscribing from the old aggregator before subscribing to the new one keeps a
                // template from handling the event twice, and the equality check above stops a
                // same-instance reassignment from subscribing again.
                if(_eventAggregator != null)
                {
                    _eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Unsubscribe(OnSettingsUpdated);
                }

                _eventAggregator = value;

                if(_eventAggregator != null)
                {
                    _eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnSettingsUpdated);
                }
            }
        }

        public abstract decimal ActualWidth { get; }

        public abstract decimal ActualLength { get; }

        public abstract PageOrientation Orientation { get; }

        public abstract SupplyType SupplyType { get; }

        public Field OversetIndicatorsField => _oversetIndicators;

        public DiagramDocument DiagramDocument => _document;

        public abstract bool CanSave { get; }

        public virtual string Title
        {
            get => _title;
            set => _title = value;
        }

        public string Filename
        {
            get => _filename;
            protected set => _filename = value;
        }

        /// <summary>
        /// True for any non-empty filename, whether or not the file exists.
        /// </summary>
        public virtual bool IsFromDisk => !string.IsNullOrEmpty(_filename);

        public abstract Task Save(string filename);

        public abstract Task<bool> Equals(string filename);

        public abstract bool TryChangeLength(decimal newLength);

        public abstract bool TryChangeOrientation(PageOrientation newOrientation);

        #endregion

        #region Methods

        protected void UpdateOversetIndicatorsField()
        {
            // Passes null when the service or its settings are missing.
            UpdateOversetIndicatorsFieldValue(_settingsService?.GetSettings()?.OversetIndicatorsEnabled);
        }

        #endregion

        #region Event Handlers

        protected virtual void OnSettingsUpdated(IApplicationSettings settings)
        {
            UpdateOversetIndicatorsFieldValue(settings?.OversetIndicatorsEnabled);
        }

        protected void UpdateOversetIndicatorsFieldValue(object value)
        {
            // Looks the field up on every update; the callback sets ShouldSerialize to false on
            // the field.
            _oversetIndicators = _document.Graph.GetOrCreateField(CommonFields.OversetIndicatorsField, f => f.ShouldSerialize = false);
            _oversetIndicators.Value = value;
        }

        #endregion
    }
}
