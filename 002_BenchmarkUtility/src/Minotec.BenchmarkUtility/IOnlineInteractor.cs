/*
 * Declares choosing the active server and setting the URL for each server choice.
 */
namespace Minotec.BenchmarkUtility
{
    public interface IOnlineInteractor
    {
        ServerChoice Server { get; set; }
        void SetUrl(ServerChoice server, string url);
    }
}
