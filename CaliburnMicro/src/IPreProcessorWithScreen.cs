namespace Caliburn.Micro
{
    /// <summary>
    /// An interface to indicate a PreProcessor which includes the Owning screen of the action.
    /// </summary>
    public interface IPreProcessorWithScreen
    {
        /// <summary>
        /// Executes a process to run prior to an action or ICommand handler.
        /// </summary>
        /// <param name="context">The context of the action's owner which will be used to fire the Execute action.</param>
        bool Execute(object context);
    }
}
