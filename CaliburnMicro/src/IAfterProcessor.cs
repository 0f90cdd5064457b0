namespace Caliburn.Micro
{
    /// <summary>
    /// An interface defining methods which execute after OnInitialize, OnActivate, and OnDeactivate.
    /// </summary>
    public interface IAfterProcessor
    {
        /// <summary>
        /// This method is intended to run after after OnActivate, but if implemented in an inheritor of Screen it will only fire once per instance.
        /// </summary>
        void CompletedAction();
    }
}
