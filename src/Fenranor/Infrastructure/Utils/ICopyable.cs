/*
 * Generic contract with one method, Copy, that takes a model of type T.
 */
namespace Fenranor.Infrastructure.Utils
{

    public interface ICopyable<T>
    {
        public void Copy(T model);
    }
}
