/*
 * Loads the Settings layout and declares a string Password dependency property with an empty
 * default. It also creates a WebView2 and starts its core initialization with the default
 * environment (null), without awaiting it.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace MotorManagerPage.Views
{
    /// <summary>
    /// Settings.xaml 的交互逻辑
    /// </summary>
    public partial class Settings : UserControl
    {

        private WebView2 webView;

        // 绑定到外部输入框的依赖属性
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register(
                "Password",
                typeof(string),
                typeof(Settings),
                new PropertyMetadata(""));

       

        public Settings()
        {
            InitializeComponent();
            
            webView = new WebView2();
            webView.EnsureCoreWebView2Async(null);
        }
    }
}
