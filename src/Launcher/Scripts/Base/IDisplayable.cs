namespace Launcher.Scripts.Base
{
    /// <summary>
    /// Marker interface: it declares no members.
    /// </summary>
    public interface IDisplayable
    {
    }
}
