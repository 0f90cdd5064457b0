using System.Collections.Generic;

namespace Caliburn.Micro
{
    /// <summary>
    /// Denotes a class which can handle a particular type of message awaiting the method run using coroutines.
    /// </summary>
    /// <typeparam name="TMessage">The type of message to handle.</typeparam>
    public interface IHandleWithCoroutine<TMessage> : IHandle
    {
        /// <summary>
        /// Handles the message.
        /// </summary>
        /// <param name="message">The message.</param>
        IEnumerable<IResult> Handle(TMessage message);
    }
}
