namespace Fenranor.Infrastructure.Event
{
    /// <summary>
    /// Declares no members, so code holding only this type cannot dispatch or subscribe.
    /// </summary>
    public interface IEventDispatcher
    {
    }
}
