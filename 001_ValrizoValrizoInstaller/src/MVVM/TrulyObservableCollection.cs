/*
 * An observable collection that also reports changes made inside its items. It subscribes to each
 * item's PropertyChanged as the item enters and unsubscribes as it leaves or is cleared. Any
 * property change on an item is re-raised as a Replace collection event at that item's index, so
 * bound views refresh that entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valrizo.ValrizoInstaller.MVVM
{
    public sealed class TrulyObservableCollection<T>
        : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
            : base()
        {
            // Attaching this handler first means every later add, remove or replace made through
            // the collection also hooks or unhooks the item handlers.
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        public TrulyObservableCollection(IEnumerable<T> pItems)
            : this()
        {
            // Items are added one by one after this() has run, so each item is subscribed. A null
            // sequence throws here.
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        private void FullObservableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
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
            // This has to run before base.ClearItems, because the collection is empty afterwards
            // and the items could no longer be reached.
            foreach (var item in this)
            {
                item.PropertyChanged -= ItemPropertyChanged;
            }
            base.ClearItems();
        }

        private void ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same item is both the new and the old item. The collection-changed handler above
            // therefore adds one subscription and then removes one, which leaves exactly one. If
            // an item appears twice, IndexOf gives its first position.
            NotifyCollectionChangedEventArgs args =
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, IndexOf((T)sender));          
            OnCollectionChanged(args);
        }
    }
}
