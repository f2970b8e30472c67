/*
 * Callback that Config calls on each registered repository after a setting changes.
 */
namespace Mivetia.EasyScan.Data.Repository
{
    public interface IRepositoryObserver
    {
        void Notify();
    }
}
