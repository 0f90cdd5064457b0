using System;

namespace Caliburn.Micro {
    /// <summary>
    /// A marker attribute that indicates that this class has interdependent properties and requires special processing in order to generate notifications since it can't be done at compile-time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HasInterdependentPropertiesAttribute : Attribute {}
}
