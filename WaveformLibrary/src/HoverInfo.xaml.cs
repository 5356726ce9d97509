/*
 * Shows a list of header/value items in a user control and raises PropertyChanged whenever the
 * whole list is replaced, so bindings re-read it. The control is its own DataContext, so bindings
 * resolve against DataItems. Only swapping the list notifies; adding to or editing the current
 * list does not.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


using System.ComponentModel;
using System.CodeDom;
using System.Runtime.CompilerServices;
using System.Timers;

namespace WaveformLibrary
{
    /// <summary>
    /// HoverInfo.xaml 的交互逻辑
    /// </summary>
    public partial class HoverInfo : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        // 通知 UI 属性改变
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private List<DataItem> _dataItems;
        /// <summary>
        /// 数据具体信息
        /// </summary>
        public List<DataItem> DataItems
        {
            get { return _dataItems; }
            set
            {
                _dataItems = value;
                OnPropertyChanged(nameof(DataItems));
            }
        }

        public HoverInfo()
        {
            InitializeComponent();
            // Starts with an empty list so bindings see no null before the first Update.
            DataItems = new List<DataItem>();
            // Makes this control the binding source for its own XAML.
            this.DataContext = this;
        }

        /// <summary>
        /// 刷新组件
        /// </summary>
        /// <param name="items">数据列表</param>
        public void Update(List<DataItem> items)
        {
            // Goes through the setter so the UI is notified; a null list is stored as given.
            DataItems = items;
        }

        /// <summary>
        /// 数据具体项目
        /// </summary>
        public class DataItem
        {
            /// <summary>
            /// 数据标头
            /// </summary>
            public string Header { get; set; }
            /// <summary>
            /// 数据值
            /// </summary>
            public string Value { get; set; }
            /// <summary>
            /// 是否显示当前数据值
            /// </summary>
            public bool IsShow { get; set; } = true;
        }
    }
}
