/*
 * Base for diagram tools that handles attaching and the active state. Attach caches the manager,
 * the diagram and its graph controller before calling OnAttached. Activate and Deactivate change
 * IsActive only when it differs and then call the matching hook. RequestActive lets a subclass
 * become active lazily, only when the tool manager grants it.
 */
namespace TalbeRia.Controls.Diagrams.Tools
{
    public abstract class ToolBase : IDiagramTool
    {
        protected Diagram _diagram;
        protected ToolManager _manager;
        protected Core.Diagrams.Base.IGraphController _graph;
        private bool _isActive;

        #region IDiagramTool implementation

        public bool IsActive
        {
            get { return _isActive; }
            private set { _isActive = value; }
        }

        #endregion IDiagramTool implementation

        #region Public Methods

        public void Attach(ToolManager manager)
        {
            _manager = manager;
            _diagram = manager.Diagram;
            _graph = _diagram.Document.Graph;
            OnAttached(_diagram);
        }

        public void Detach()
        {
            // OnDetached runs before the fields are cleared, so subclasses can still use the
            // diagram there.
            OnDetached(_diagram);
            _diagram = null;
            _graph = null;
        }

        public virtual void Cancel()
        {
        }

        public void Activate()
        {
            // This guard keeps OnActivated from running twice, which would re-save state in
            // subclasses.
            if (IsActive)
                return;
            IsActive = true;
            OnActivated();
        }

        public void Deactivate()
        {
            if (!IsActive)
                return;
            IsActive = false;
            OnDeactivated();
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void OnAttached(Diagram diagram)
        {
        }

        protected virtual void OnDetached(Diagram diagram)
        {
        }

        protected bool RequestActive()
        {
            if (IsActive)
                return true;

            // The manager decides whether this tool may become active; if refused, nothing
            // changes.
            if (_manager.RequestActive(this))
            {
                Activate();
                // Returns the actual state after Activate rather than assuming success.
                return IsActive;
            }

            return false;
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        #endregion Protected Methods
    }
}
