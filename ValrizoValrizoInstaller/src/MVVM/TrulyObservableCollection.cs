/*
 * Extends ObservableCollection so that a change inside an item is reported as a collection change.
 * It subscribes to the PropertyChanged event of every item it holds and turns each item property
 * change into a Replace notification at that item's index, which makes bindings to the collection
 * refresh. Subscriptions follow the collection's own change events, and ClearItems adds an extra
 * step for clearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Valrizo.ValrizoInstaller.MVVM
{
    public sealed class TrulyObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        #region Constructors

        public TrulyObservableCollection()
        {
            // The handler is attached in the constructor, so items added later, including by the
            // seeding constructor, are subscribed.
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        /// <summary>
        /// Items are added one by one after this() has attached the handler, so each one gets a
        /// PropertyChanged subscription.
        /// </summary>
        public TrulyObservableCollection(IEnumerable<T> pItems) : this()
        {
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Keeps subscriptions in step with membership: new items are subscribed and removed items
        /// are unsubscribed.
        /// </summary>
        private void FullObservableCollectionCollectionChanged(object sender,
                                                              NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += ItemPropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= ItemPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises a Reset that lists no old items, so the handlers are taken off here.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        #endregion
        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The item is named as both old and new. When this event comes back through
            // FullObservableCollectionCollectionChanged, the item is subscribed once more and then
            // unsubscribed once, so its subscription count stays the same.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender,IndexOf((T)sender));
            OnCollectionChanged(args);
        }
    }

}
