// Stand-in for Prism's container abstractions (Prism.Ioc) and its Unity container (Prism.Unity).
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        T Resolve<T>();
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterSingleton<T>();

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }
}

namespace Prism.Unity
{
    /// <summary>
    /// The container, over the Unity package: it registers itself as IContainerExtension, so the
    /// view models get it in their constructor.
    /// </summary>
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container = new UnityContainer();

        public UnityContainerExtension()
        {
            _container.RegisterInstance<IContainerExtension>(this);
        }

        public object Resolve(Type type)
        {
            return _container.Resolve(type);
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        public IContainerRegistry RegisterSingleton<T>()
        {
            _container.RegisterType<T>(new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            _container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
            return this;
        }
    }
}
