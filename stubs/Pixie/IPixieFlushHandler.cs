// Stand-in for the licence library's cache flush callback.
namespace Braveren.Pixie
{
    public interface IPixieFlushHandler
    {
        void FlushCache();
    }
}
