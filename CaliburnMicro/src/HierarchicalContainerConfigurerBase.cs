/*
 * Fans each container phase out to sub-configurers: each phase method passes the same container to
 * every configurer added through AddConfigurer, in the order they were added.
 */
namespace Caliburn.Micro
{
    using System.Collections.Generic;

    public abstract class HierarchicalContainerConfigurerBase
    {
        /// <summary>
        /// Duplicates are kept, so a configurer added twice runs twice in every phase.
        /// </summary>
        protected List<ContainerConfigurerBase> subConfigurers = new List<ContainerConfigurerBase>();

        public void AddConfigurer(ContainerConfigurerBase configurer)
        {
            subConfigurers.Add(configurer);
        }

        public virtual void Configure(SimpleContainer container)
        {
            subConfigurers.Apply(c => c.Configure(container));
        }

        public virtual void Start(SimpleContainer container)
        {
            subConfigurers.Apply(c => c.Start(container));
        }

        public virtual void Quitting(SimpleContainer container)
        {
            subConfigurers.Apply(c => c.Quitting(container));
        }
    }
}
