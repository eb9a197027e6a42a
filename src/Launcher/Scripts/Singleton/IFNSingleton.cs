/*
 * Singleton contract with only DoClear, kept apart from Fenranor's same-named interface.
 */
namespace Launcher.Scripts.Singleton
{
    public interface IFNSingleton
    {
        public void DoClear();
    }
}
