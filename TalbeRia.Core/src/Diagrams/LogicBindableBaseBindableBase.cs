/*
 * Gives a bindable item a link to a graph controller and to a parent item, and carries the graph
 * link down to its children. Setting Graph to a new controller first clears Graph on each child
 * and calls OnDettachedFromGraph with the old controller. It then stores the new one, calls
 * OnAttachedToGraph, and sets Graph on each child, so a whole subtree moves with its root. Parent
 * only stores its value and runs its detach and attach hooks; it does not touch Children.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Core.Diagrams
{
    public class LogicBindableBaseBindableBase : BindableBase, ILogicalItem
    {
        private IGraphController _Graph;

        public IGraphController Graph
        {
            get
            {
                return _Graph;
            }
            set
            {
                // Assigning the same reference fires no hooks and does not touch the children,
                // which also ends the recursion when a child already holds this value.
                if(_Graph == value)
                {
                    return;
                }

                if(_Graph != null)
                {
                    // Children are cleared before the old-graph hook runs, so by the time
                    // OnDettachedFromGraph sees the old controller no descendant is still attached
                    // to it.
                    if(Children != null)
                    {
                        foreach(ILogicalItem child in Children)
                        {
                            child.Graph = null;
                        }
                    }
                    OnDettachedFromGraph(_Graph);
                }
                _Graph = value;
                if(_Graph != null)
                {
                    // The hook for the new graph runs before any child receives it, the mirror
                    // order of detaching.
                    OnAttachedToGraph(_Graph);
                    if(Children != null)
                    {
                        foreach(ILogicalItem child in Children)
                        {
                            child.Graph = value;
                        }
                    }
                }
            }
        }

        private ILogicalItem _Parent;

        public ILogicalItem Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                if(_Parent == value)
                {
                    return;
                }

                if(_Parent != null)
                {
                    OnDettachedFromParent(_Parent);
                }
                _Parent = value;
                if(_Parent != null)
                {
                    OnAttachedToParent(_Parent);
                }
            }
        }

        /// <summary>
        /// The base returns null, so the Graph setter skips child propagation unless a subclass
        /// overrides this with a collection.
        /// </summary>
        public virtual System.Collections.Generic.IReadOnlyCollection<ILogicalItem> Children
        {
            get
            {
                return null;
            }
        }

        public virtual void ReceiveMessage(DiagramMessage message)
        {
            OnMessageReceived(message);
        }

        protected virtual void OnMessageReceived(DiagramMessage message)
        {
        }

        protected virtual void OnAttachedToGraph(IGraphController controller)
        {
        }

        protected virtual void OnDettachedFromGraph(IGraphController controller)
        {
        }

        protected virtual void OnAttachedToParent(ILogicalItem parent)
        {
        }

        protected virtual void OnDettachedFromParent(ILogicalItem parent)
        {
        }
    }
}
