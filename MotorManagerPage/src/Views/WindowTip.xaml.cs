/*
 * A tip window that is its own binding source: the title, content and icon geometry are
 * change-notifying properties that the XAML binds to. The constructor attaches the window to
 * whichever application window is currently active, keeps it out of the taskbar and loads its icon
 * from application resources. The button handler closes the window.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MotorManagerPage.Views
{
    /// <summary>
    /// WindowTip.xaml 的交互逻辑
    /// </summary>
    public partial class WindowTip : Window, INotifyPropertyChanged
    {
        private string _StrTitle;

        public string StrTitle
        {
            get { return _StrTitle; }
            set { _StrTitle = value; OnPropertyChanged("StrTitle"); }
        }

        private string _StrContent;
        public string StrContent
        {
            get { return _StrContent; }
            set { _StrContent = value; OnPropertyChanged("StrContent"); }
        }

        private StreamGeometry _ImgTip;
        public StreamGeometry ImgTip
        {
            get { return _ImgTip; }
            set { _ImgTip = value; OnPropertyChanged("ImgTip"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Setters pass literal property names, which must match the bound property names for
            // the UI to update.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public WindowTip(string content, string title, int type = 0)
        {
            InitializeComponent();
            // Bindings resolve against the window itself, and the setter notifications below keep
            // them current.
            this.DataContext = this;
            // Owner stays null when no window is active or Application.Current is null.
            Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            this.ShowInTaskbar = false;
            StrContent = content;
            StrTitle = title;

            // The direct cast throws if the resource exists but is not a StreamGeometry, while a
            // missing key yields null.
            ImgTip = (StreamGeometry)Application.Current.Resources["SVG警告"];
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
