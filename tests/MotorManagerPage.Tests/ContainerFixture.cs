using Prism.Events;
using Prism.Ioc;
using Prism.Unity;

namespace MotorManagerPage.Tests
{
    /// <summary>
    /// Makes view models as the program does: from the container, with the event aggregator
    /// registered.
    /// </summary>
    internal static class ContainerFixture
    {
        public static T Resolve<T>()
        {
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            return container.Resolve<T>();
        }
    }
}
