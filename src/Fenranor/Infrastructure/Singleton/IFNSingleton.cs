/*
 * Contract for singletons, which must offer a DoClear method.
 */
namespace Fenranor.Infrastructure.Singleton
{
    public interface IFNSingleton
    {
        public void DoClear();
    }
}
