using System.Xml.Linq;

namespace Minotec.BenchmarkUtility
{
    // The user progress callback.
    public delegate void BenchmarkRunEventHandler(object sender, BenchmarkRunEventArgs args);

    // The most basic class of SimpleBenchmarkUtility library, intented for multithreaded
    // execution (UI - benchmark thread). A single instance of this class runs a single
    // instance of a benchmark process using a simple Run() method. For C++/CLI compatibility
    // and "user interface event loop"-compatibility, the class supports asynchronous cancellation
    // using the Cancel() method and the Running property for checking whether the benchmark is
    // already running or not after Run() or Cancel(). If you need this class you are either 
    // writing 
    // # your own event loop (and have to use this for example when you want your application to
    //   run in command-line-mode)
    // # a UI-framework-independent GUI with some esoteric event loop implementation (in which
    //   case your UI library surely already defines such functionality); or
    // # a UI with one or more benchmarks for which your UI framework has no event loop.
    public interface IBenchmarkRun
    {
        /// <summary>
        /// Raised while Run() executes; subscribe before calling Run() so early events are not
        /// missed.
        /// </summary>
        event BenchmarkRunEventHandler OnBenchmarkRunEvent;

        // get/set result XML to be included in result file
        void SetBenchmarkXml(XElement resultXml);
        XElement GetBenchmarkXml();
        ISystemInfo SystemInfo { get; set; }

        /// <summary>
        /// Runs one benchmark instance; meant for a thread other than the UI, with Cancel() called
        /// from elsewhere.
        /// </summary>
        void Run();
        /// <summary>
        /// Poll after Run() or Cancel() to learn whether the benchmark has stopped.
        /// </summary>
        bool Running { get; }
        /// <summary>
        /// Asynchronous: check Running to see when the run has actually ended.
        /// </summary>
        void Cancel();

    }
}
