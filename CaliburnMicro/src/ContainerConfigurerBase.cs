/*
 * Configurer hooks for a container's configure, start and quit phases; each one does nothing
 * unless overridden.
 */
namespace Caliburn.Micro
{
    public abstract class ContainerConfigurerBase
    {
        public virtual void Configure(SimpleContainer container) { }
        public virtual void Start(SimpleContainer container) { }
        public virtual void Quitting(SimpleContainer container) { }
    }
}
