/*
 * Helpers that map a service type, with an optional key, onto an implementation type that the
 * container resolves on each request.
 */
namespace Caliburn.Micro
{
    using System;
    using System.Reflection.Emit;

    /// <summary>
    ///     Containes extensions for <see cref="SimpleContainer" /> and generic methods for registration.
    /// </summary>
    public static class SydenorContainerExtensions
    {
        public static void RegisterInterface(this SimpleContainer container, Type service, string key, Type implementation)
        {
            // The handler resolves the implementation under the null key on every request, so its
            // lifetime follows however that type is itself registered.
            container.RegisterHandler(service, key, c => c.GetInstance(implementation, null));
        }

        public static void Interface<TService, TImplementation>(this SimpleContainer container, string key = null)
            where TImplementation : TService
        {
            container.RegisterInterface(typeof(TService), key, typeof(TImplementation));
        }
    }
}
