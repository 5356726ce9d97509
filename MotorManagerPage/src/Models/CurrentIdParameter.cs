/*
 * Describes one speed controller entry for a selector (its Id, name, status brush, background
 * colour and visibility). It also provides one static, pre-built collection of eight such entries
 * that is shared across the process. Setters use SetProperty, so a change to an entry is seen by
 * every view bound to that same object.
 */
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace MotorManagerPage.Models
{
    public class CurrentIdParameter : BindableBase
    {
        private int _id;
        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }
        /// <summary>
        /// 电调名称
        /// </summary>
        private String _name;

        /// <summary>
        /// Held as a Brush, so members of Brushes can be assigned directly.
        /// </summary>
        private Brush _statusColor;

        /// <summary>
        /// Kept as a hex colour string such as "#F6F7FC". WPF's brush converter turns it into a
        /// Brush when it is bound to a Brush property.
        /// </summary>
        private string _backgroundColor;

        /// <summary>
        /// Defaults to true for instances made elsewhere; the eight static entries override it to
        /// false.
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Static and built once for the type. It has Ids 1 to 8, all hidden, all with the same
        /// background, and status brushes that differ per entry. Because every user holds the same
        /// instances, changing one entry here changes it everywhere it is shown.
        /// </summary>
        public static ObservableCollection<CurrentIdParameter> idParameters = new ObservableCollection<CurrentIdParameter>()
        {
            new CurrentIdParameter(){Id = 1, Name = "电调1",IsVisible=false, StatusColor = Brushes.LightCoral,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=2,Name="电调2",IsVisible=false,StatusColor = Brushes.Red,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=3,Name="电调3",IsVisible=false,StatusColor = Brushes.Green,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=4,Name="电调4",IsVisible=false,StatusColor = Brushes.LightCoral,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=5,Name="电调5",IsVisible=false,StatusColor = Brushes.Green,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=6,Name="电调6",IsVisible=false,StatusColor = Brushes.Red,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=7,Name="电调7",IsVisible=false,StatusColor = Brushes.LightCoral,BackgroundColor="#F6F7FC"},
            new CurrentIdParameter(){Id=8,Name="电调8",IsVisible=false,StatusColor = Brushes.LightCoral,BackgroundColor="#F6F7FC"},
        };

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        

        public Brush StatusColor 
        {
            get => _statusColor;
            set=>SetProperty(ref _statusColor, value);
        }

        public string BackgroundColor 
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
