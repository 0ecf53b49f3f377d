using System;
using System.Diagnostics;

namespace Dalsara.plus4revitDock16.Utils
{
    /// <summary>
    /// Class used for benchmarking time spent inside methods
    /// </summary>
    public class Benchmark : IDisposable
    {
        /// <summary>
        /// Meant for a using block. Time runs from Start until Dispose.
        /// </summary>
        private Stopwatch _watch;
        private string _name;

        /// <summary>
        /// Start benchmarking
        /// </summary>
        /// <param name="name">Specify the name of benchmark.</param>
        /// <returns></returns>
        public static Benchmark Start(string name)
        {
            // The returned instance is already timing.
            return new Benchmark(name);
        }

        /// <summary>
        /// Constructor used internaly
        /// </summary>
        /// <param name="name"></param>
        private Benchmark(string name)
        {
            _name = name;
            _watch = new Stopwatch();
            _watch.Start();
        }

        /// <summary>
        /// Disposes the benchmarking.
        /// When the instance is disposed, ellapsed time is shown.
        /// </summary>
        public void Dispose()
        {
            // The watch is stopped before the dialog opens, so time the message box stays open is
            // not counted.
            _watch.Stop();
            // The result appears in a modal message box, which blocks the calling thread until the
            // user closes it.
            MessageBoxUtils.ShowInfoMessage(String.Format("{0} Total seconds: {1}", _name, _watch.Elapsed.TotalSeconds));
        }
    }
}
