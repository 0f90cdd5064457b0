namespace Caliburn.Micro
{
    /// <summary>
    /// Non-generic marker for classes that handle messages.
    /// </summary>
    public interface IHandle
    {
    }
}
