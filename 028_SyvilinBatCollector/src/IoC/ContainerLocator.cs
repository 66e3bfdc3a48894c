using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Features.ResolveAnything;

namespace Syvilin.Bat.Collector.IoC
{
    /// <summary>
    /// The program's container: a part is resolved with the arguments named for its constructor, the others come
    /// from the container. A part registered as one instance takes the arguments of its first resolve.
    /// </summary>
    public static class ContainerLocator
    {
        public static IContainer Container { get; private set; }

        /// <summary>
        /// Builds the container from the registrations; a class not registered is made anew on each resolve.
        /// </summary>
        public static void Build(Action<ContainerBuilder> register)
        {
            var builder = new ContainerBuilder();
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource());
            register(builder);
            Container = builder.Build();
        }

        public static T Resolve<T>() => Container.Resolve<T>();

        public static T Resolve<T>(string name, object value) => Container.Resolve<T>(new NamedParameter(name, value));

        public static T Resolve<T>(Dictionary<string, object> parameters) =>
            Container.Resolve<T>(parameters.Select(p => new NamedParameter(p.Key, p.Value)));
    }
}
