using System;

namespace Caliburn.Micro {
    /// <summary>
    /// Raise PropertyChanged for the property with this attribute if any of the properties named
    /// in <c>propertyNames</c> change.
    /// </summary>
    /// <remarks>Requires that the containing class be marked with <see cref="HasInterdependentPropertiesAttribute"/>.</remarks>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotifyOnChangeOfAttribute : Attribute {
        /// <summary>
        /// Construct the attribute with the names of the properties to watch for changes in.
        /// </summary>
        public NotifyOnChangeOfAttribute(params string[] propertyNames) {
            // An explicit null argument arrives as a null array rather than empty, so it is
            // replaced with an empty array; readers of PropertyNames then never need a null check
            // and see zero watched names.
            PropertyNames = propertyNames ?? new string[0];
        }

        /// <summary>
        /// The names of the properties to watch for changes in.
        /// </summary>
        public string[] PropertyNames { get; private set; }
    }
}
