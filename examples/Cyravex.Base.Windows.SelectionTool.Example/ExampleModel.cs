/*
 * Supplies the data and commands the example window binds to: a drawing loaded from the configured
 * data folder, a list of readers with a command that adds one, a notifying search text, a Fill
 * customization and a SlotActions area context. The constructor and News read
 * ServiceLocator.Current, so IConfiguration and IBreakingNewsService must be registered first.
 * RelayCommand runs a parameterless action for any parameter and is always enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Cyravex.Base.Services;
using Cyravex.Base.Windows.SelectionTool.Controls.ContentControl;
using Cyravex.Base.Windows.SelectionTool.Controls.Xaml;
using Cyravex.Business.Configuration;
using Cyravex.ServiceLocation;
using Cyravex.Windows.Controls.ContextMenu;

namespace Cyravex.Base.Windows.SelectionTool.Example
{
    /// <summary>The data the example window shows.</summary>
    public class ExampleModel : INotifyPropertyChanged
    {
        public const string ArticleId = "1CX2100-4AA10-0AB0";

        private string _searchText;

        public ExampleModel()
        {
            // Path.Combine returns DataFolderPath unchanged when it is absolute, and it throws
            // when the setting is missing, since the value is then null; GetInstance throws when
            // no IConfiguration is registered.
            var dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServiceLocator.Current.GetInstance<IConfiguration>().DataFolderPath);
            // A missing Drawing.xaml makes the constructor throw.
            Drawing = XElement.Load(Path.Combine(dataFolder, "Drawing.xaml"));
            // The name uses the count at click time: with the three starting items, the next one
            // is Reader 4.
            CreateCommand = new RelayCommand(() => Items.Add($"Reader {Items.Count + 1}"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Article => ArticleId;

        /// <summary>
        /// Resolved on each read and cast to the concrete class, whose HideStatus and
        /// PropertyChanged the interface lacks; any other registered implementation makes the
        /// getter throw InvalidCastException.
        /// </summary>
        public BreakingNewsService News => (BreakingNewsService)ServiceLocator.Current.GetInstance<IBreakingNewsService>();

        public ObservableCollection<string> Items { get; } = new ObservableCollection<string> { "Reader 1", "Reader 2", "Reader 3" };

        public ObservableCollection<string> SelectedItems { get; } = new ObservableCollection<string>();

        public Array SelectionModes => Enum.GetValues(typeof(GhostSelectionMode));

        public ICommand CreateCommand { get; }

        public string SearchText
        {
            get => _searchText;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set
            {
                _searchText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SearchText)));
            }
        }

        public XElement Drawing { get; }

        /// <summary>Shows the drawing's element named Lamp, and fills it.</summary>
        public IEnumerable<XamlRendererCustomizeProperty> CustomizeProperties { get; } = new[] { new XamlRendererCustomizeProperty("Fill", "Lamp", "LimeGreen") };

        public IEnumerable<IActionXamlRenderer> AreaContexts { get; } = new[] { new SlotActions() };
    }

    /// <summary>The action area of the drawing's StackPanel named Slot, with one context-menu entry.</summary>
    public class SlotActions : IActionXamlRenderer
    {
        public SlotActions()
        {
            // The command reads the Area properties when clicked, so it shows the values set after
            // construction, or 0 for any that were never set.
            ContextMenuItems.Add(new ContextMenuItem
            {
                Header = "Show slot area",
                Command = new RelayCommand(() => MessageBox.Show($"{AreaWidth} x {AreaHeight} at {AreaStartX}, {AreaStartY}"))
            });
        }

        public double AreaHeight { get; set; }

        public double AreaWidth { get; set; }

        public double AreaStartX { get; set; }

        public double AreaStartY { get; set; }

        public IList<ContextMenuItem> ContextMenuItems { get; } = new List<ContextMenuItem>();

        public string Name => "Slot";
    }

    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers are dropped because CanExecute never changes from true.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
