/*
 * Observable collection that forwards PropertyChanged from each contained item through one
 * ItemPropertyChanged event, passing the item as sender. Subscriptions follow collection changes:
 * the CollectionChanged handler subscribes added items and unsubscribes removed or replaced ones,
 * while ClearItems unsubscribes before the Reset it raises.
 */
using Dalsara.plus4revitDock16.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xaml;
using System.Collections.Specialized;

namespace Dalsara.plus4revitDock16.Views.WPF
{
    public class ObservableCollectionWithItemChangeEvent<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        public ObservableCollectionWithItemChangeEvent(): base()
        {
            CollectionChanged += new NotifyCollectionChangedEventHandler(ObservableCollection_CollectionChanged);
        }
        public ObservableCollectionWithItemChangeEvent(List<T> list) :base()
        {
            // The handler is attached before filling, so each base.Add raises CollectionChanged
            // and subscribes that item.
            CollectionChanged += new NotifyCollectionChangedEventHandler(ObservableCollection_CollectionChanged);

            foreach(T i in list)
            {
                base.Add(i);
            }
        }
        private void ObservableCollection_CollectionChanged(object sender,
                                   System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // An item held twice is subscribed twice, so each of its changes is forwarded twice
            // until one copy is removed.
            if (e.NewItems != null)
                foreach (Object item in e.NewItems)
                {
                    (item as INotifyPropertyChanged).PropertyChanged += item_PropertyChanged;

                }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {

                    (item as INotifyPropertyChanged).PropertyChanged -= item_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises a Reset with no OldItems, so the items are unsubscribed here first.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                item.PropertyChanged -= item_PropertyChanged;
            }
            base.ClearItems();
        }

        public event PropertyChangedEventHandler ItemPropertyChanged;

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            if (ItemPropertyChanged != null)
            {
                ItemPropertyChanged(sender, e); 
            }
        }

        public void RaiseOnCollectionChanged()
        {
            // Reset carries no NewItems or OldItems, so the handler leaves subscriptions unchanged
            // while bound views re-read the whole collection.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

            OnCollectionChanged(args);
        }
    }
}
