using System.Windows;

namespace Cyravex.Base.Windows.SelectionTool.Example
{
    public partial class MainWindow
    {
        private int _contentCount = 1;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>A new content makes the RenderingBusyIndicator busy until it has rendered.</summary>
        private void OnChangeContent(object sender, RoutedEventArgs e)
        {
            RenderedContent.Content = $"Content {++_contentCount}";
        }
    }
}
