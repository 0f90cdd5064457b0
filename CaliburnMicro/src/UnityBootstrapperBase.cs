namespace Caliburn.Micro
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class UnityBootstrapperBase: HierarchicalContainerConfigurerBase
    {
        protected SimpleContainer container = new SimpleContainer();

        /// <summary>
        ///     Initializes the framework.
        /// </summary>
        public virtual void Initialize()
        {
            // Configure the IoC to ensure default services are available to the rest of the framework.
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            PlatformProvider.Current = new UnityPlatformProvider();
            // Subscribed before Configure so quitting hooks run even if configuration later
            // throws; calling Initialize twice subscribes twice.
            Application.quitting += () => { Quitting(container); };
            // Configure runs for every sub-configurer before any Start, so Start may resolve
            // services registered by any of them.
            Configure(container);
            Start(container);
        }

        /// <summary>
        /// Passes the key through; a null key asks for the default registration.
        /// </summary>
        private object GetInstance(Type service, string key = null)
        {
            return container.GetInstance(service, key);
        }

        private IEnumerable<object> GetAllInstances(Type service)
        {
            return container.GetAllInstances(service, null);
        }
    }
}
