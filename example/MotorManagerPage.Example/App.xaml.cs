using System.Windows;
using Prism.Events;
using Prism.Mvvm;
using Prism.Unity;

namespace MotorManagerPage.Example
{
    /// <summary>
    /// Starts the module as a Prism shell does: the container, the event aggregator, the view
    /// model factory, the module's registration, then the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => container.Resolve(type));

            var module = new MotorManagerPageModule();
            module.RegisterTypes(container);
            module.OnInitialized(container);

            new MainWindow(container).Show();
        }
    }
}
