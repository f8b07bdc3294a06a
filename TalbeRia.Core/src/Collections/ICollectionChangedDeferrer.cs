/*
 * Takes collection-change event arguments and returns a disposable handle for deferring that
 * notification.
 */
using System;
using System.Collections.Specialized;

namespace TalbeRia.Core.Collections
{
  internal interface ICollectionDeferrable
  {
    IDisposable DeferCollectionChanged(NotifyCollectionChangedEventArgs args);
  }
}
