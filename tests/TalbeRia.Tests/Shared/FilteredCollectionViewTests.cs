/*
 * Tests FilteredCollectionView as a top-three view sorted by descending count over an
 * ObservableCollection. Each test changes counts or adds items, then compares the view with the
 * expected names and with a list rebuilt by replaying the view's CollectionChanged events. Item
 * raises PropertyChanged for Count, and the view re-sorts when a count changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using TalbeRia.App.Shared.Collections;
using Xunit;

namespace TalbeRia.Tests.Shared
{
    /// <summary>
    /// A "most used" list as the editor keeps it: the three items with the highest count. A
    /// listener that applies the view's events must end with what the view holds.
    /// </summary>
    public class FilteredCollectionViewTests
    {
        private class Item : INotifyPropertyChanged
        {
            private int count;

            public Item(string name, int count)
            {
                Name = name;
                this.count = count;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public string Name { get; }

            public int Count
            {
                get => count;
                set
                {
                    count = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                }
            }

            public override string ToString() => Name;
        }

        private static (ObservableCollection<Item>, FilteredCollectionView<Item, int>, List<Item>) TopThree()
        {
            var source = new ObservableCollection<Item> { new Item("a", 5), new Item("b", 4), new Item("c", 3), new Item("d", 2) };
            // Counts 5, 4, 3 and 2 sort to a, b, c, d, and the filter keeps indexes 0 to 2, so the
            // view starts as a, b, c with d just outside.
            var view = new FilteredCollectionView<Item, int>(source, i => i.Count, ListSortDirection.Descending, (i, index) => index < 3);
            var listener = view.ToList();
            // The listener starts as a copy of the view, so it keeps matching only if every event
            // carries the right items and indexes.
            view.CollectionChanged += (s, e) => Apply(listener, view, e);
            return (source, view, listener);
        }

        private static void Apply(List<Item> listener, IEnumerable<Item> view, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first item of each event is applied, so these tests expect one item
                    // per event.
                    listener.Insert(e.NewStartingIndex, (Item)e.NewItems[0]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The removed item must be the one the listener holds at that index, which
                    // catches a wrong OldStartingIndex.
                    Assert.Same(e.OldItems[0], listener[e.OldStartingIndex]);
                    listener.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    listener.RemoveAt(e.OldStartingIndex);
                    listener.Insert(e.NewStartingIndex, (Item)e.NewItems[0]);
                    break;
                default:
                    // Any other action, such as Reset, is applied by copying the whole view again.
                    listener.Clear();
                    listener.AddRange(view);
                    break;
            }
        }

        private static string Names(IEnumerable<Item> items) => string.Join(",", items.Select(i => i.Name));

        [Fact]
        public void AnItemRisingIntoTheListPushesTheLastOneOut()
        {
            var (source, view, listener) = TopThree();

            // d rises to 6 and sorts first, giving d, a, b, c, so c drops out of the top three.
            source[3].Count = 6;
            Assert.Equal("d,a,b", Names(view));
            Assert.Equal(Names(view), Names(listener));

            // e at 10 sorts above all and pushes b out, leaving e, d, a.
            source.Add(new Item("e", 10));
            Assert.Equal("e,d,a", Names(view));
            Assert.Equal(Names(view), Names(listener));
        }

        [Fact]
        public void AnItemFallingOutOfTheListLetsTheNextOneIn()
        {
            var (source, view, listener) = TopThree();

            // a falls to 1 and sorts last, so d at 2 moves into third place.
            source[0].Count = 1;

            Assert.Equal("b,c,d", Names(view));
            Assert.Equal(Names(view), Names(listener));
        }

        [Fact]
        public void AnItemMovingWithinTheListIsMoved()
        {
            var (source, view, listener) = TopThree();
            var events = new List<NotifyCollectionChangedAction>();
            view.CollectionChanged += (s, e) => events.Add(e.Action);

            source[2].Count = 9;
            // c at 9 has moved from third to first within the list; d at 1 was already outside, so
            // it raises no event and the single event is that Move.
            source[3].Count = 1;

            Assert.Equal("c,a,b", Names(view));
            Assert.Equal(Names(view), Names(listener));
            Assert.Equal(NotifyCollectionChangedAction.Move, Assert.Single(events));
        }
    }
}
