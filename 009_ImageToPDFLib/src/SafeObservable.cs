/*
 * A bindable list whose changes run on the thread that created it. Add, Insert, RemoveAt, Remove,
 * Clear and the indexer setter make their change directly when called on that thread; otherwise
 * they block until that thread has run it through its dispatcher. Every change and every read of
 * the items takes one lock around the inner list. The change events are raised outside that lock
 * and after the change: first CollectionChanged, then PropertyChanged for Count and the indexer.
 * DoAdd skips the dispatcher and raises its events on the caller's thread, and enumeration walks a
 * snapshot array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace ImageToPDFLib
{
    /// <summary>
    /// A list that views can bind to: it notifies changes, and every change made from another thread is carried out on
    /// the thread that created the list (the UI thread), so bound views only see changes there. DoAdd adds directly.
    /// </summary>
    public class SafeObservable<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<T> m_Items = new List<T>();
        private readonly Dispatcher m_Dispatcher;
        private readonly object m_Lock = new object();

        public SafeObservable()
        {
            // Captured once, at construction. A change from another thread waits for this thread's
            // dispatcher to run it, so that thread has to be processing its dispatcher queue, or
            // the caller stays blocked.
            m_Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count
        {
            get { lock (m_Lock) { return m_Items.Count; } }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            // Reads do not go through the dispatcher, so a worker thread can see a change before
            // views have been told of it.
            get { lock (m_Lock) { return m_Items[index]; } }
            set
            {
                // An out-of-range index throws on the creating thread, and Dispatcher.Invoke
                // rethrows that exception to the calling thread.
                OnDispatcherThread(() =>
                {
                    T old;
                    lock (m_Lock)
                    {
                        old = m_Items[index];
                        m_Items[index] = value;
                    }
                    // The Replace notice carries the new item, the old item and the index.
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
                });
            }
        }

        /// <summary>Adds on the thread that created the list.</summary>
        public void Add(T item)
        {
            OnDispatcherThread(() => DoAdd(item));
        }

        /// <summary>Runs the change at once on the thread that created the list, else waits for that thread to run it.</summary>
        private void OnDispatcherThread(Action change)
        {
            if (m_Dispatcher.CheckAccess())
            {
                change();
            }
            else
            {
                // Invoke is synchronous, so the caller returns only after the change and its
                // events have run.
                m_Dispatcher.Invoke(change);
            }
        }

        /// <summary>Adds on the calling thread.</summary>
        public void DoAdd(T item)
        {
            int index;
            lock (m_Lock)
            {
                m_Items.Add(item);
                // The index is read under the same lock as the add, so it is the item's position
                // even while other threads add. For example, a list of 3 items gives index 3.
                index = m_Items.Count - 1;
            }
            // Raised on the calling thread, so DoAdd fits callers that are already on the creating
            // thread.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public void Insert(int index, T item)
        {
            OnDispatcherThread(() =>
            {
                lock (m_Lock)
                {
                    // An index equal to Count appends; a larger one throws
                    // ArgumentOutOfRangeException.
                    m_Items.Insert(index, item);
                }
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            });
        }

        public void RemoveAt(int index)
        {
            OnDispatcherThread(() =>
            {
                T item;
                lock (m_Lock)
                {
                    item = m_Items[index];
                    m_Items.RemoveAt(index);
                }
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            });
        }

        public bool Remove(T item)
        {
            // The lambda sets this local. Both paths have finished the change before the return
            // reads it, because Invoke waits.
            bool removed = false;
            OnDispatcherThread(() =>
            {
                int index;
                lock (m_Lock)
                {
                    index = m_Items.IndexOf(item);
                    if (index < 0)
                    {
                        // This return leaves only the lambda: an item not in the list leaves
                        // removed false and raises no event.
                        return;
                    }
                    m_Items.RemoveAt(index);
                }
                removed = true;
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            });
            return removed;
        }

        public void Clear()
        {
            OnDispatcherThread(() =>
            {
                lock (m_Lock)
                {
                    m_Items.Clear();
                }
                // Reset carries no items; bound views re-read the whole list.
                OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        public int IndexOf(T item)
        {
            lock (m_Lock) { return m_Items.IndexOf(item); }
        }

        public bool Contains(T item)
        {
            lock (m_Lock) { return m_Items.Contains(item); }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (m_Lock) { m_Items.CopyTo(array, arrayIndex); }
        }

        /// <summary>Enumerates a copy, so the list may change meanwhile.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            // ToArray copies the items under the lock, so later changes do not disturb an
            // enumeration in progress. Each enumeration costs one copy of the list.
            lock (m_Lock) { return ((IEnumerable<T>)m_Items.ToArray()).GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from turning the call into a NullReferenceException.
            NotifyCollectionChangedEventHandler changed = CollectionChanged;
            if (changed != null)
            {
                changed(this, e);
            }
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs("Count"));
                // "Item[]" is the property name WPF listens for to refresh bindings through the
                // indexer.
                propertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }
        }
    }

}
