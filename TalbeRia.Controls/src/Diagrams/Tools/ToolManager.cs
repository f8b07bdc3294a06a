/*
 * Owns the diagram's tools and routes the diagram's mouse and keyboard events to them. Tools are
 * registered by type, with at most one per type. AttachAll attaches each tool and then hooks the
 * diagram's input events through ExecuteWhenLoaded, and DetachAll undoes both steps in reverse
 * order. Each handler offers its event to the tools with active tools first, and it stops at the
 * first tool that marks the event handled. A shared _lock flag stops one handler from dispatching
 * while another is already dispatching.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using System.Linq;
using System.Windows.Input;
using TalbeRia.Controls.Utils;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using Splat;

namespace TalbeRia.Controls.Diagrams.Tools
{
    public class ToolManager
    {
        #region Private Fields
        [NotNull]
        private readonly Diagram _diagram;
        [NotNull]
        private readonly HashSet<IDiagramTool> _tools;
        /// <summary>
        /// Is true while a handler is dispatching. Any input event raised during that time, for
        /// instance by a tool, is ignored rather than handled recursively.
        /// </summary>
        private bool _lock;
        #endregion
        #region Public Constructors
        public ToolManager([NotNull] Diagram diagram)
        {
            _tools = new HashSet<IDiagramTool>();
            _diagram = diagram;
        }
        #endregion
        #region Public Properties
        [NotNull]
        public Diagram Diagram => _diagram;
        #endregion
        #region Public
        [CanBeNull]
        public T GetServiceOfType<T>() where T : IDiagramTool
        {
            // SingleOrDefault returns null when no tool is assignable to T. It throws when more
            // than one is, which can happen if T is a base type or interface shared by several
            // registered tools.
            return _tools.OfType<T>().SingleOrDefault();
        }

        public void RegisterService<T>(T service) where T : IDiagramTool
        {
            // Any registered tool assignable to T counts as a duplicate, including an instance of
            // a subclass of T.
            if (_tools.OfType<T>().Any())
                throw new InvalidOperationException();

            _tools.Add(service);
        }

        public void UnregisterService<T>() where T : IDiagramTool
        {
            // Only a tool assignable to T is removed, and if none is registered the call does
            // nothing.
            var existing = _tools.OfType<T>().SingleOrDefault();
            if (existing != null)
            {
                _tools.Remove(existing);
                // The tool is removed from the set before Detach, so event dispatch no longer
                // offers events to it once it is detached.
                existing.Detach();
            }
        }

        public bool RequestActive([NotNull] IDiagramTool tool)
        {
            // The result depends only on the IsActive state of the registered tools: activation is
            // granted only when none of them is active.
            return !_tools.Any(c => c.IsActive);
        }

        public void AttachAll()
        {
            foreach (IDiagramTool tool in _tools)
            {
                tool.Attach(this);
            }

            // Tools are attached before the input events are hooked, so no event reaches a tool
            // that has not been attached yet.
            _diagram.ExecuteWhenLoaded(RegisterActions);
        }

        public void DetachAll()
        {
            // This reverses AttachAll: the event handlers are unhooked first, and then the tools
            // detach.
            _diagram.ExecuteWhenLoaded(UnregisterActions);

            foreach (IDiagramTool tool in _tools)
            {
                tool.Detach();
            }
        }

        /// <summary>
        /// Registers seven tools, one per type. A second call throws from RegisterService, because
        /// each type is already present.
        /// </summary>
        protected virtual void RegisterDefaultTools()
        {
            RegisterService(new ManipulationAdornerTool());
            RegisterService(new MouseSelectionTool());
            RegisterService(new MouseDraggingTool());
            RegisterService(new ContextMenuTool());
            RegisterService(new CopyPasteTool());
            RegisterService(new SnapTool());
            RegisterService(new EditTool());
        }

        internal void InitializeDefaultTools()
        {
            RegisterDefaultTools();
        }

        /// <summary>
        /// Registers the default tools; they attach to the diagram once a document is shown.
        /// </summary>
        public void AttachInputManager()
        {
            // This call only registers the tools. Attaching them and hooking input happen in
            // AttachAll, and calling this twice throws.
            InitializeDefaultTools();
        }
        #endregion

        #region Private
        private void RegisterActions()
        {
            _diagram.MouseLeftButtonDown += OnSurfaceMouseLeftButtonDown;
            _diagram.MouseLeftButtonUp += OnSurfaceMouseLeftButtonUp;
            _diagram.MouseRightButtonUp += OnSurfaceMouseRightButtonUp;
            _diagram.MouseDoubleClick += OnSurfaceMouseDoubleClick;
            _diagram.MouseMove += OnSurfaceMouseMove;

            _diagram.KeyDown += OnSurfaceKeyDown;
            _diagram.KeyUp += OnSurfaceKeyUp;
        }

        private void UnregisterActions()
        {
            _diagram.MouseLeftButtonDown -= OnSurfaceMouseLeftButtonDown;
            _diagram.MouseLeftButtonUp -= OnSurfaceMouseLeftButtonUp;
            _diagram.MouseRightButtonUp -= OnSurfaceMouseRightButtonUp;
            _diagram.MouseDoubleClick -= OnSurfaceMouseDoubleClick;
            _diagram.MouseMove -= OnSurfaceMouseMove;

            _diagram.KeyDown -= OnSurfaceKeyDown;
            _diagram.KeyUp -= OnSurfaceKeyUp;
        }

        private void OnSurfaceMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_lock)
                return;

            // The lock is set before dispatch and cleared in finally. An early return on a handled
            // event, or an exception from a tool, therefore still releases it.
            _lock = true;

            try
            {
                // Hit-tested once, and the result is shared by every tool offered this event.
                var itemUnderMouse = GetItemUnderMouse(e);

                // Descending order on IsActive puts active tools first. OrderBy is stable, so
                // tools with equal IsActive keep the set's enumeration order. Tools that do not
                // implement IMouseListener are skipped.
                foreach (var tool in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IMouseListener>())
                {
                    tool.ItemDirectlyUnderMouse = itemUnderMouse;
                    tool.OnSurfaceMouseDown(e);
                    // The first tool that sets Handled ends dispatch, and the tools after it never
                    // see the event.
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private void OnSurfaceMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                var itemUnderMouse = GetItemUnderMouse(e);

                foreach (var tool in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IMouseListener>())
                {
                    tool.ItemDirectlyUnderMouse = itemUnderMouse;
                    tool.OnSurfaceMouseUp(e);
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private void OnSurfaceMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                var itemUnderMouse = GetItemUnderMouse(e);

                foreach (var tool in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IMouseListener>())
                {
                    tool.ItemDirectlyUnderMouse = itemUnderMouse;
                    tool.OnSurfaceMouseDoubleClick(e);
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private void OnSurfaceMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                var itemUnderMouse = GetItemUnderMouse(e);

                foreach (var tool in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IMouseListener>())
                {
                    tool.ItemDirectlyUnderMouse = itemUnderMouse;
                    tool.OnSurfaceMouseRightButtonUp(e);
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private void OnSurfaceMouseMove(object sender, MouseEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                foreach (var tool in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IMouseListener>())
                {
                    // Mouse moves do no hit test, so ItemDirectlyUnderMouse keeps whatever value
                    // the last button event assigned.
                    tool.OnSurfaceMouseMove(e);
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        [ExcludeFromCodeCoverage]
        protected virtual void CancelAllToolActions()
        {
            foreach (IDiagramTool tool in _tools)
            {
                // Every registered tool is told to cancel, whether it is active or not.
                tool.Cancel();
            }
        }

        private void OnSurfaceKeyDown(object sender, KeyEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                foreach (var listener in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IKeyboardListener>())
                {
                    listener.OnSurfaceKeyDown(e);
                    // This uses break rather than return. Control leaves the loop and still
                    // reaches the Escape check below, even when a listener handled the key.
                    if (e.Handled)
                        break;
                }
            }
            finally
            {
                _lock = false;
            }

            // Cancel
            if (e.Key == Key.Escape)
            {
                // Escape cancels all tools after dispatch and outside the lock, whether or not a
                // listener handled the key. It is skipped only when the lock was already held on
                // entry.
                CancelAllToolActions();
            }
        }

        private void OnSurfaceKeyUp(object sender, KeyEventArgs e)
        {
            if (_lock)
                return;

            _lock = true;
            try
            {
                foreach (var listener in _tools.OrderByDescending(c => c.IsActive)
                    .OfType<IKeyboardListener>())
                {
                    listener.OnSurfaceKeyUp(e);
                    if (e.Handled)
                        return;
                }
            }
            finally
            {
                _lock = false;
            }
        }

        private IDiagramItem GetItemUnderMouse(MouseButtonEventArgs e)
        {
            // Only the top layer is hit-tested. When TopLayer is null the result is null, and the
            // tools receive a null item.
            var layer = _diagram.Layers.TopLayer;
            if (layer == null)
                return null;

            // The position is taken relative to the diagram's Surface and converted with
            // FromNative before the layer looks up the item.
            var position = e.GetPosition(_diagram.Surface);
            return layer.GetItemUnderMouse(position.FromNative());
        }
        #endregion
    }
}
