/*
 * Models one directory of the label library as a tree node whose children are loaded on demand.
 * One constructor takes a loader and starts unloaded; the other takes the children and is loaded
 * at once. Reading Children starts Load, which runs one loader task at a time and fills the
 * collection on the caller's synchronization context, then raises PropertyChanged. Children are
 * shown through a collection view sorted first by IsStock, then by an optional second sort set
 * through SortBy or inherited from the parent. ChangeLoader resets the node and discards a load
 * still in flight.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using TalbeRia.Infrastructure.Library;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Windows.Data;

namespace TalbeRia.Infrastructure.Model
{
    /// <summary>
    /// Simple representation of a directory in the Label Library.
    /// </summary>
    public class LabelLibraryDirectoryEntry : IxtaVexLibraryItem, INotifyPropertyChanged
    {
        private bool isStock;
        private string name;
        private LabelLibraryDirectoryEntry parent;
        private ObservableCollection<IxtaVexLibraryItem> children;
        private ICollectionView childView;
        private bool isLoaded;
        private IxtaVexLoader dataLoader;
        private int id;
        private int depth;
        private Task activeLoad;

        public LabelLibraryDirectoryEntry(string name, LabelLibraryDirectoryEntry parent, bool isStock, IxtaVexLoader loader, int id)
        {
            this.name = name;
            this.parent = parent;
            // The root is depth 0; a grandchild of the root is depth 2.
            this.depth = parent == null ? 0 : parent.Depth + 1;
            this.isStock = isStock;
            this.dataLoader = loader;
            this.id = id;
            this.isLoaded = false;
        }

        /// <summary>
        /// With children given up front there is no loader, and Load returns a completed task.
        /// </summary>
        public LabelLibraryDirectoryEntry(string name, LabelLibraryDirectoryEntry parent, bool isStock, IEnumerable<IxtaVexLibraryItem> children, int id)
        {
            this.name = name;
            this.parent = parent;
            this.depth = parent == null ? 0 : parent.Depth + 1;
            this.isStock = isStock;
            this.id = id;
            this.isLoaded = true;
            this.children = new ObservableCollection<IxtaVexLibraryItem>(children);
            SetupChildren();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id => this.id;

        public IxtaVexLibraryItem Parent => parent;

        public int Depth => depth;

        public bool IsLoaded => isLoaded;

        public bool IsStock => isStock;

        /// <summary>
        /// Always true so a directory can be expanded before its contents are loaded.
        /// </summary>
        public bool HasChildren => true;

        public string Name => this.name;

        public IEnumerable Children
        {
            get
            {
                // The load is started but not awaited; the returned view fills in later. Without a
                // loader the view stays null.
                if (!isLoaded)
                {
                    Load();
                }
                return childView;
            }
        }

        public void SortBy(SortDescription sort)
        {
            if (childView == null)
            {
                return;
            }

            // Index 0 holds the IsStock sort from SetupChildren, so only index 1 is replaced and
            // the view keeps at most two sorts.
            if (childView.SortDescriptions.Count > 1)
            {
                childView.SortDescriptions.RemoveAt(1);
            }

            childView.SortDescriptions.Add(sort);

            // The sort is pushed down to each subdirectory already present.
            var categories = children.OfType<LabelLibraryDirectoryEntry>();

            foreach (var cat in categories)
            {
                cat.SortBy(sort);
            }
        }

        public System.Threading.Tasks.Task Load()
        {
            if (isLoaded)
            {
                return Task.CompletedTask;
            }

            if (dataLoader == null)
            {
                // Reports the missing loader through the task rather than by throwing.
                return Task.FromException(new InvalidOperationException());
            }

            // A second call during a load gets the same task instead of starting another.
            if (activeLoad == null)
            {
                // The empty collection and its view exist before the task completes, so Children
                // has something to bind to at once.
                this.children = new ObservableCollection<IxtaVexLibraryItem>();
                SetupChildren();
                // The captured loader lets the continuation drop results that arrive after
                // ChangeLoader swapped loaders.
                var loader = this.dataLoader;

                // The continuation runs on the calling thread's synchronization context, so the
                // observable collection changes there; calling Load on a thread without one makes
                // FromCurrentSynchronizationContext throw.
                activeLoad = this.dataLoader.LoadDirectory(this)
                                            .ContinueWith((a) =>
                                            {
                                                if (loader != this.dataLoader)
                                                {
                                                    return;
                                                }
                                                if (a.IsFaulted || a.IsCanceled)
                                                {
                                                    activeLoad = null;
                                                }
                                                this.children.AddRange(a.Result);
                                                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Children)));
                                                isLoaded = true;
                                                activeLoad = null;
                                            }, TaskScheduler.FromCurrentSynchronizationContext());
            }

            return activeLoad;
        }

        public void ChangeLoader(IxtaVexLoader newLoader)
        {
            // The old collection is emptied; the next Load builds a fresh one with the new loader.
            this.children?.Clear();
            this.isLoaded = false;
            this.activeLoad = null;
            this.dataLoader = newLoader;
            // Bindings re-read Children, which triggers loading with the new loader.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Children)));
        }

        private void SetupChildren()
        {
            this.childView = CollectionViewSource.GetDefaultView(this.children);
            // Descending on IsStock places stock items before the rest.
            this.childView.SortDescriptions.Add(new SortDescription(nameof(IxtaVexLibraryItem.IsStock), ListSortDirection.Descending));

            if (this.parent != null)
            {
                // Inherits the parent's user sort, the last description, only when the parent has
                // one beyond the base sort.
                if (this.parent.childView.SortDescriptions.Count > 1)
                {
                    this.childView.SortDescriptions.Add(this.parent.childView.SortDescriptions.Last());
                }
            }
        }
    }
}
