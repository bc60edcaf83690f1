/*
 * Callback contract that receives the new port when the web server's port changes.
 */
namespace IxdaLin
{
    public interface WebServerChangedObserver
    {
        void OnPortChanged(int port);
    }
}
