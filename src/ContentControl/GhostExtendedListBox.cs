/*
 * Keeps the selection of an inner ListBox and a bound observable collection in step, in both
 * directions. Clicks in the ListBox reach OnGuiCollectionChanged, which copies them into
 * SelectedItems. Changes to the collection reach OnDataContextCollectionChanged through
 * CollectionChanged, which selects or deselects the matching ListBox items. Each direction
 * detaches the other handler while it writes, so an update is not echoed back. A full resync is
 * replayed as an Add of the whole collection, and it waits for Loaded if the control is not
 * loaded. Both directions use _businessContainer, so OnApplyTemplate must run before any sync; a
 * collection change before it is skipped, and the replay at Loaded brings it over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    public class GhostExtendedListBox : Control
    {
        public static readonly DependencyProperty CreateCommandProperty;
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty ButtonCreateTextProperty;
        public static readonly DependencyProperty GhostTemplateProperty;
        public static readonly DependencyProperty CanAddReaderProperty;
        /// <summary>
        /// Only the Single mode writes this property, in UpdateDataContextBySingle. It binds
        /// two-way by default, so the bound source sees the picked item.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty;
        /// <summary>
        /// The value must implement INotifyCollectionChanged, or RegisterCollectionChanged throws
        /// when it is set. It must also accept Add, Remove, Clear and index assignment, because the
        /// GUI-to-collection updates write to it directly.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty;
        public static readonly DependencyProperty SelectionModeProperty;
        public static readonly DependencyProperty ItemTemplateProperty;
        public static readonly DependencyProperty ItemStyleProperty;
        /// <summary>
        /// This is the ListBox found in the template under BusinessContainer. It stays null until
        /// OnApplyTemplate has run.
        /// </summary>
        private ListBox _businessContainer;
        private const string BusinessContainer = "ListBox_BusinessContainer";

        static GhostExtendedListBox()
        {
            CreateCommandProperty = DependencyProperty.Register("CreateCommand", typeof (ICommand), typeof (GhostExtendedListBox), new PropertyMetadata(null));
            ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof (IEnumerable), typeof (GhostExtendedListBox), new PropertyMetadata(null));
            ButtonCreateTextProperty = DependencyProperty.Register("ButtonCreateText", typeof (string), typeof (GhostExtendedListBox), new PropertyMetadata(null));
            GhostTemplateProperty = DependencyProperty.Register("GhostTemplate", typeof (DataTemplate), typeof (GhostExtendedListBox), new PropertyMetadata(null));
            CanAddReaderProperty = DependencyProperty.Register("CanAddReader", typeof (bool), typeof (GhostExtendedListBox), new PropertyMetadata(true));
            SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof (object), typeof (GhostExtendedListBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof (IList), typeof (GhostExtendedListBox), new FrameworkPropertyMetadata(null, OnSelectedItemsPropertyChanged));
            // The default is Single. Every change runs a full resync in the new mode through
            // OnSelectionModePropertyChanged.
            SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof (GhostSelectionMode), typeof (GhostExtendedListBox), new FrameworkPropertyMetadata(GhostSelectionMode.Single, OnSelectionModePropertyChanged));
            ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof (DataTemplate), typeof (GhostExtendedListBox), new PropertyMetadata(null, OnItemTemplateChanged));
            ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof (Style), typeof (GhostExtendedListBox), new FrameworkPropertyMetadata(null));
            // The theme style for this type must supply a template that contains the ListBox named
            // by BusinessContainer.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (GhostExtendedListBox), new FrameworkPropertyMetadata(typeof (GhostExtendedListBox)));
        }

        public GhostExtendedListBox()
        {
            // The constructor subscribes only to Loaded and Unloaded. The selection handlers are
            // attached in OnApplyTemplate and in OnSelectedItemsPropertyChanged, and again at Loaded.
            Loaded += OnGhostExtendedListBoxLoaded;
            Unloaded += OnGhostExtendedListBoxUnloaded;
        }

        public string ButtonCreateText
        {
            get => GetValue(ButtonCreateTextProperty) as string;
            set => SetValue(ButtonCreateTextProperty, value);
        }

        public ICommand CreateCommand
        {
            get => (ICommand) GetValue(CreateCommandProperty);
            set => SetValue(CreateCommandProperty, value);
        }

        public DataTemplate GhostTemplate
        {
            get => (DataTemplate) GetValue(GhostTemplateProperty);
            set => SetValue(GhostTemplateProperty, value);
        }

        public bool CanAddReader
        {
            get => (bool) GetValue(CanAddReaderProperty);
            set => SetValue(CanAddReaderProperty, value);
        }

        [Bindable(true)]
        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public Style ItemStyle
        {
            get => (Style) GetValue(ItemStyleProperty);
            set => SetValue(ItemStyleProperty, value);
        }

        [Bindable(true)]
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public IList SelectedItems
        {
            get => (IList) GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public GhostSelectionMode SelectionMode
        {
            get => (GhostSelectionMode) GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Throws instead of returning null. A template without the named part therefore fails in
        /// OnApplyTemplate and not later with a null reference.
        /// </summary>
        private T GetTemplateChild<T>(string childName) where T : FrameworkElement
        {
            var templateChild = GetTemplateChild(childName) as T;
            if (templateChild == null)
            {
                throw new Exception($"The template of {GetType()} need a {typeof (T)} with name '{childName}'.");
            }
            return templateChild;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _businessContainer = GetTemplateChild<ListBox>(BusinessContainer);
            // Attaches the GUI-to-collection direction. The handler is detached and attached again
            // around every write to the ListBox selection.
            _businessContainer.SelectionChanged += OnGuiCollectionChanged;
        }

        /// <summary>
        /// Handles changes to the collection, and full resyncs raised from code with a null sender.
        /// SelectionChanged is detached first, so the IsSelected and SelectedItems changes made
        /// here do not run OnGuiCollectionChanged and write back into the collection that is
        /// raising the event.
        /// </summary>
        private void OnDataContextCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (_businessContainer == null)
            {
                return;
            }
            _businessContainer.SelectionChanged -= OnGuiCollectionChanged;
            switch (SelectionMode)
            {
                case GhostSelectionMode.Single:
                    UpdateGuiBySingle(args);
                    break;

                case GhostSelectionMode.SingleExtended:
                    UpdateGuiBySingleExtended(args);
                    break;

                case GhostSelectionMode.Multiple:
                    UpdateGuiByMulti(args);
                    break;

                case GhostSelectionMode.None:
                    break;

                default:
                    // This is reached only by a SelectionMode that is not a defined enum member,
                    // such as a cast integer.
                    throw new ArgumentOutOfRangeException("SelectionMode", SelectionMode, $"Invalied value of selection mode (VALUE: {SelectionMode})");
            }
            _businessContainer.SelectionChanged += OnGuiCollectionChanged;
        }

        /// <summary>
        /// Attaches both sync directions and the Unloaded handler again after an Unloaded. Each
        /// handler is removed first, so none is attached twice.
        /// </summary>
        private void OnGhostExtendedListBoxLoaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnGhostExtendedListBoxUnloaded;
            Unloaded += OnGhostExtendedListBoxUnloaded;
            if (_businessContainer != null)
            {
                _businessContainer.SelectionChanged -= OnGuiCollectionChanged;
                _businessContainer.SelectionChanged += OnGuiCollectionChanged;
            }
            if (SelectedItems != null)
            {
                UnRegisterCollectionChanged(SelectedItems);
                RegisterCollectionChanged(SelectedItems);
            }
        }

        /// <summary>
        /// Runs once per load, because it removes itself. It detaches both sync directions, so the
        /// ListBox and the SelectedItems collection no longer call into this control.
        /// </summary>
        private void OnGhostExtendedListBoxUnloaded(object sender, RoutedEventArgs e)
        {
            var ghostList = sender as GhostExtendedListBox;
            if (ghostList == null)
            {
                return;
            }
            ghostList.Unloaded -= OnGhostExtendedListBoxUnloaded;
            if (_businessContainer != null)
            {
                _businessContainer.SelectionChanged -= OnGuiCollectionChanged;
            }
            if (SelectedItems != null)
            {
                UnRegisterCollectionChanged(SelectedItems);
            }
        }

        /// <summary>
        /// Runs a resync that was postponed until the template exists. It removes itself, so every
        /// scheduling runs once.
        /// </summary>
        private static void OnGhostListLoaded(object sender, RoutedEventArgs e)
        {
            var ghostList = sender as GhostExtendedListBox;
            if (ghostList == null)
            {
                return;
            }
            ghostList.Loaded -= OnGhostListLoaded;
            // Passing SelectedItems as the changed list makes NewItems the whole collection. For
            // example, in Multiple mode a collection of [A, B] selects the containers of both A
            // and B.
            ghostList.OnDataContextCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ghostList.SelectedItems));
        }

        /// <summary>
        /// Handles the GUI-to-collection direction. In None mode the ListBox selection is cleared
        /// again at once. The nested SelectionChanged that the clearing raises finds SelectedItem
        /// already null and stops there.
        /// </summary>
        private void OnGuiCollectionChanged(object sender, SelectionChangedEventArgs args)
        {
            if (SelectionMode == GhostSelectionMode.None)
            {
                _businessContainer.SelectedItem = null;
                return;
            }
            // Without a bound collection there is nothing to mirror, so the ListBox keeps its
            // selection.
            if (SelectedItems == null)
            {
                return;
            }
            // Detaches the collection handler so the writes below do not run
            // OnDataContextCollectionChanged and push back into the ListBox. It is attached again
            // after the switch.
            UnRegisterCollectionChanged(SelectedItems);
            switch (SelectionMode)
            {
                case GhostSelectionMode.Single:
                    UpdateDataContextBySingle(args);
                    break;

                case GhostSelectionMode.SingleExtended:
                    UpdateDataContextBySingleExtended(args);
                    break;

                case GhostSelectionMode.Multiple:
                    UpdateDataContextByMulti(args);
                    break;

                case GhostSelectionMode.None:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("SelectionMode", SelectionMode, $"Invalied value of selection mode (VALUE: {SelectionMode})");
            }
            RegisterCollectionChanged(SelectedItems);
        }

        /// <summary>
        /// Unsubscribes from the old collection, subscribes to the new one and then replays it into
        /// the ListBox. Setting null returns before the last two steps.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            var ghostList = depObject as GhostExtendedListBox;
            if (ghostList == null)
            {
                return;
            }
            if (args.OldValue != null)
            {
                ghostList.UnRegisterCollectionChanged(args.OldValue);
            }
            if (args.NewValue == null)
            {
                return;
            }
            ghostList.RegisterCollectionChanged(args.NewValue);
            // The ListBox only exists once the template is applied, so before Loaded the replay is
            // deferred to OnGhostListLoaded.
            if (ghostList.IsLoaded)
            {
                ghostList.OnDataContextCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ghostList.SelectedItems));
            }
            else
            {
                ghostList.Loaded += OnGhostListLoaded;
            }
        }

        /// <summary>
        /// Reapplies the current collection under the new mode. This does nothing while no
        /// collection is bound.
        /// </summary>
        private static void OnSelectionModePropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            var ghostList = depObject as GhostExtendedListBox;
            if (ghostList?.SelectedItems == null)
            {
                return;
            }
            if (ghostList.IsLoaded)
            {
                ghostList.OnDataContextCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, ghostList.SelectedItems));
            }
            else
            {
                ghostList.Loaded += OnGhostListLoaded;
            }
        }

        /// <summary>
        /// Forwards ItemTemplate to the inner ListBox. Before load, the ListBox may not exist yet,
        /// so a one-shot Loaded handler is used.
        /// </summary>
        private static void OnItemTemplateChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs args)
        {
            var ghostList = depObject as GhostExtendedListBox;
            if (ghostList == null)
            {
                return;
            }
            if (ghostList.IsLoaded)
            {
                ghostList._businessContainer.ItemTemplate = ghostList.ItemTemplate;
            }
            else
            {
                // The variable is declared null first so the lambda can refer to itself and
                // unsubscribe after one run.
                RoutedEventHandler onLoaded = null;
                onLoaded = (sender, routedEventArgs) =>
                {
                    ghostList.Loaded -= onLoaded;
                    ghostList._businessContainer.ItemTemplate = ghostList.ItemTemplate;
                };
                ghostList.Loaded += onLoaded;
            }
        }

        /// <summary>
        /// Subscribes OnDataContextCollectionChanged. It throws ArgumentNullException for null, and
        /// ArgumentException for a collection that raises no change notifications.
        /// </summary>
        private void RegisterCollectionChanged(object collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (!(collection is INotifyCollectionChanged))
            {
                throw new ArgumentException("the parameter collection does not implementes the interface INotifyCollectionChanged ");
            }
            ((INotifyCollectionChanged) collection).CollectionChanged += OnDataContextCollectionChanged;
        }

        /// <summary>
        /// Mirrors RegisterCollectionChanged and has the same argument checks, so the callers only
        /// pass a non-null SelectedItems.
        /// </summary>
        private void UnRegisterCollectionChanged(object collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (!(collection is INotifyCollectionChanged))
            {
                throw new ArgumentException("the parameter collection does not implementes the interface INotifyCollectionChanged ");
            }
            ((INotifyCollectionChanged) collection).CollectionChanged -= OnDataContextCollectionChanged;
        }

        /// <summary>
        /// Multiple mode adds every newly selected item to the collection and removes every
        /// deselected one. For example, Ctrl-clicking C while A is selected turns [A] into [A, C].
        /// </summary>
        private void UpdateDataContextByMulti(SelectionChangedEventArgs args)
        {
            _businessContainer.SelectionChanged -= OnGuiCollectionChanged;
            if (args.AddedItems != null)
            {
                foreach (object newItem in args.AddedItems)
                {
                    SelectedItems.Add(newItem);
                }
            }
            if (args.RemovedItems != null)
            {
                foreach (object oldItem in args.RemovedItems)
                {
                    SelectedItems.Remove(oldItem);
                }
            }
            _businessContainer.SelectionChanged += OnGuiCollectionChanged;
        }

        /// <summary>
        /// Single mode keeps at most one element, by overwriting index 0 or adding to an empty
        /// list. For example, with [A], picking B gives [B] and sets SelectedItem to B. A change
        /// with no added item clears both. More than one added item throws.
        /// </summary>
        private void UpdateDataContextBySingle(SelectionChangedEventArgs args)
        {
            if (args.AddedItems != null && args.AddedItems.Count > 1)
            {
                throw new Exception($"Selection mode of {nameof(GhostExtendedListBox)} is {GhostSelectionMode.Single}. It is not allwoed to have multi selection values.");
            }
            if (args.AddedItems != null && args.AddedItems.Count > 0)
            {
                if (SelectedItems.Count > 0)
                {
                    SelectedItems[0] = args.AddedItems[0];
                }
                else
                {
                    SelectedItems.Add(args.AddedItems[0]);
                }
                SelectedItem = args.AddedItems[0];
            }
            else
            {
                SelectedItems.Clear();
                SelectedItem = null;
            }
        }

        /// <summary>
        /// SingleExtended updates the collection like Single but leaves SelectedItem untouched. It
        /// then trims the ListBox selection down to SelectedItems[0]. For example, with A selected,
        /// Ctrl-clicking B gives the collection [B], and A is then deselected in the ListBox. Of
        /// several items added at once, as by Shift-click or select all, the first is kept.
        /// Deselecting with no added item clears both sides.
        /// </summary>
        private void UpdateDataContextBySingleExtended(SelectionChangedEventArgs args)
        {
            if (args.AddedItems != null && args.AddedItems.Count > 0)
            {
                if (SelectedItems.Count > 0)
                {
                    SelectedItems[0] = args.AddedItems[0];
                }
                else
                {
                    SelectedItems.Add(args.AddedItems[0]);
                }
            }
            else
            {
                SelectedItems.Clear();
            }
            // Trimming the ListBox selection raises SelectionChanged again, so the GUI handler is
            // detached around it.
            _businessContainer.SelectionChanged -= OnGuiCollectionChanged;
            UpdateGuiBySingleExtended(SelectedItems);
            _businessContainer.SelectionChanged += OnGuiCollectionChanged;
        }

        /// <summary>
        /// Deselects the containers of OldItems and selects those of NewItems. ContainerFromItem
        /// returns null for items without a generated container, and those items are skipped. A
        /// Reset, such as Clear, carries neither list, so it clears the ListBox selection and
        /// selects what the collection still holds.
        /// </summary>
        private void UpdateGuiByMulti(NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                _businessContainer.UnselectAll();
            }
            var oldItems = args.OldItems ?? new List<object>();
            foreach (object oldItem in oldItems)
            {
                var uiItem = (ListBoxItem) _businessContainer.ItemContainerGenerator.ContainerFromItem(oldItem);
                if (uiItem != null)
                {
                    uiItem.IsSelected = false;
                }
            }
            // NewItems is copied first. In a replay it is the SelectedItems collection itself.
            var newItems = ((args.Action == NotifyCollectionChangedAction.Reset ? SelectedItems : args.NewItems) ?? new List<object>()).Cast<object>().ToList();
            foreach (object newItem in newItems)
            {
                var uiItem = (ListBoxItem) _businessContainer.ItemContainerGenerator.ContainerFromItem(newItem);
                if (uiItem != null)
                {
                    uiItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// An Add or Replace selects the single new item. A change without new items, such as
        /// Remove, clears the ListBox selection. A replay of a collection with two or more items
        /// throws in this mode.
        /// </summary>
        private void UpdateGuiBySingle(NotifyCollectionChangedEventArgs args)
        {
            if ((args.NewItems == null) || (args.NewItems.Count == 0))
            {
                _businessContainer.SelectedItem = null;
                return;
            }
            if (args.NewItems.Count > 1)
            {
                throw new Exception($"Selection mode of {nameof(GhostExtendedListBox)} is {GhostSelectionMode.Single}. It is allowed to have one selection item only.");
            }
            // The comparison is by reference. An equal selection is not set again.
            if (_businessContainer.SelectedItem != args.NewItems[0])
            {
                _businessContainer.SelectedItem = args.NewItems[0];
            }
        }

        private void UpdateGuiBySingleExtended(NotifyCollectionChangedEventArgs args)
        {
            UpdateGuiBySingleExtended(args.NewItems);
        }

        /// <summary>
        /// Forces the ListBox selection to exactly newItems[0], or clears it when there is none.
        /// For example, with [A, B] selected and newItems [B], A is removed, and B is not added
        /// again because it is already selected.
        /// </summary>
        private void UpdateGuiBySingleExtended(IList newItems)
        {
            if (newItems == null || newItems.Count == 0)
            {
                // remove selection everywhere
                while (_businessContainer.SelectedItems.Count > 0)
                {
                    _businessContainer.SelectedItems.RemoveAt(0);
                }
                return;
            }
            if (newItems.Count > 1)
            {
                throw new Exception($"Selection mode of {nameof(GhostExtendedListBox)} is {GhostSelectionMode.Single}. It is allowed to have one selection item only.");
            }
            // The items to remove are collected first, because removing from SelectedItems while
            // enumerating it would break the enumeration.
            var selectItemsToBeRemoved = new List<object>();
            foreach (var selectItem in _businessContainer.SelectedItems)
            {
                // The != test on object compares references, so an equal but distinct instance
                // counts as a different item.
                if (newItems[0] != selectItem)
                {
                    selectItemsToBeRemoved.Add(selectItem);
                }
            }
            foreach (var selectItemToBeRemoved in selectItemsToBeRemoved)
            {
                _businessContainer.SelectedItems.Remove(selectItemToBeRemoved);
            }
            if (!_businessContainer.SelectedItems.Contains(newItems[0]))
            {
                _businessContainer.SelectedItems.Add(newItems[0]);
            }
        }
    }
}
