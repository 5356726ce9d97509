// Stand-in for LayUI.Wpf's controls (LayUI.Wpf.Controls) and message helper (LayUI.Wpf.Global).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LayUI.Wpf.Controls
{
    /// <summary>
    /// A button that shows its PathData geometry as its content.
    /// </summary>
    public class PathButton : Button
    {
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.Register("PathData", typeof(Geometry), typeof(PathButton), new PropertyMetadata(null, OnPathDataChanged));

        public Geometry PathData
        {
            get => (Geometry)GetValue(PathDataProperty);
            set => SetValue(PathDataProperty, value);
        }

        private static void OnPathDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (PathButton)d;
            button.Content = new Path { Data = (Geometry)e.NewValue, Fill = Brushes.Black, Stretch = Stretch.Uniform, Width = 16, Height = 16 };
        }
    }

    public class LayComboBox : ComboBox
    {
    }
}

namespace LayUI.Wpf.Global
{
    public static class LayMessage
    {
        /// <summary>
        /// Shows the warning in a message box; the token names the host's message area, which the
        /// stand-in does not need.
        /// </summary>
        public static void Warning(string message, string token = null)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null) return;
            dispatcher.Invoke(() => MessageBox.Show(message, "", MessageBoxButton.OK, MessageBoxImage.Warning));
        }
    }
}
