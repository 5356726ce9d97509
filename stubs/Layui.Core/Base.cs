// Stand-in for Layui.Core's page view model base (Layui.Core.Base).
// No field or property here is of a WPF type, so view models can be built where WPF does not load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Layui.Core.AppHelper;
using Layui.Core.CustomEvent;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace Layui.Core.Base
{
    /// <summary>
    /// Texts by key in the current language. The keys are the texts of the default language
    /// (Chinese) and there is no other dictionary here, so a key is its own text.
    /// </summary>
    public class LanguageDictionary
    {
        public string GetValue(string key)
        {
            return key;
        }
    }

    public class LayuiViewModelBase : BindableBase, IConfirmNavigationRequest
    {
        public static LanguageDictionary language { get; } = new LanguageDictionary();

        private bool _btnIsLoading;
        private DelegateCommand _loadedCommand;

        public LayuiViewModelBase(IContainerExtension container)
        {
            Event = container.Resolve<IEventAggregator>();
        }

        public IEventAggregator Event { get; }

        public bool BtnIsLoading
        {
            get => _btnIsLoading;
            set => SetProperty(ref _btnIsLoading, value);
        }

        public DelegateCommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand(ExecuteLoadedCommand));

        public virtual void ExecuteLoadedCommand()
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            continuationCallback(true);
        }

        /// <summary>
        /// Starts the action on the calling thread and returns at once. With showLoading the page
        /// shows the loading state until the action ends; an exception is shown, not thrown.
        /// </summary>
        public void doTaskCmd(string name, Func<Task> action, string loadingText, bool showLoading = false)
        {
            _ = RunTaskCmd(name, action, loadingText, showLoading);
        }

        private async Task RunTaskCmd(string name, Func<Task> action, string loadingText, bool showLoading)
        {
            if (showLoading) SetLoading(true, loadingText);
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                ShowMessage("error", $"{language.GetValue(name)}: {ex.Message}");
            }
            finally
            {
                if (showLoading) SetLoading(false, "");
            }
        }

        private void SetLoading(bool isLoading, string loadingText)
        {
            BtnIsLoading = isLoading;
            Event?.GetEvent<GlobalLoadingEvent>().Publish((isLoading, language.GetValue(loadingText)));
        }

        /// <summary>
        /// Shows the message: "error" with an error icon, any other type as information.
        /// </summary>
        public void ShowMessage(string type, string message)
        {
            var image = type == "error" ? MessageBoxImage.Error : MessageBoxImage.Information;
            MessageBox.Show(language.GetValue(message), language.GetValue("提示"), MessageBoxButton.OK, image);
        }

        /// <summary>
        /// Shows the message under the title; flag false gives only an OK button.
        /// </summary>
        public void ShowDialogMessage(string message, string title, bool flag)
        {
            MessageBox.Show(language.GetValue(message), language.GetValue(title), flag ? MessageBoxButton.OKCancel : MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The keys of the pages that share the serial data link, from the setting
        /// PageKeysBySerial (comma-separated).
        /// </summary>
        public List<string> GetPageKeysBySerial()
        {
            var value = ConfigHelper.ReadValue("PageKeysBySerial") ?? "";
            return value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(key => key.Trim()).ToList();
        }
    }
}
