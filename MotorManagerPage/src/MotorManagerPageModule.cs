/*
 * Registers seven view controls as singletons in the Prism container, so each resolve of one of
 * them returns the same instance for the container's lifetime. OnInitialized does no work.
 */
using MotorManagerPage.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace MotorManagerPage
{
    public class MotorManagerPageModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {}

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<Configuration>();
            containerRegistry.RegisterSingleton<Status>();
            containerRegistry.RegisterSingleton<Upgrade>();
            containerRegistry.RegisterSingleton<AdvancedParameter>();
            containerRegistry.RegisterSingleton<MultidynamicContrast>();
            containerRegistry.RegisterSingleton<BlackBox>();
            containerRegistry.RegisterSingleton<Settings>();
        }
    }
}
