/*
 * StartTiming and FinishTiming bracket a named section with one reused Stopwatch per name.
 * FinishTiming stores the section's last duration and folds it into a running average. Both calls
 * lock the stopwatch dictionary, so sections may be timed from several threads.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace SignsOfLife
{
    /// <summary>
    /// Measures named sections of a frame; each name keeps its last and average time per category.
    /// </summary>
    internal class TimingProfiler
    {
        private Dictionary<string, Stopwatch> _running = new Dictionary<string, Stopwatch>();
        /// <summary>
        /// Replaced by the category of each StartTiming call for the name.
        /// </summary>
        private Dictionary<string, string> _categories = new Dictionary<string, string>();
        public Dictionary<string, double> LastMS = new Dictionary<string, double>();
        public Dictionary<string, double> AverageMS = new Dictionary<string, double>();

        public void StartTiming(string name, string category)
        {
            lock (_running)
            {
                Stopwatch sw;
                if (!_running.TryGetValue(name, out sw))
                {
                    sw = new Stopwatch();
                    _running[name] = sw;
                }
                _categories[name] = category;
                sw.Restart();
            }
        }

        public void FinishTiming(string name)
        {
            lock (_running)
            {
                Stopwatch sw;
                if (!_running.TryGetValue(name, out sw))
                {
                    // A finish for a name that was never started is ignored.
                    return;
                }
                sw.Stop();
                double ms = sw.Elapsed.TotalMilliseconds;
                LastMS[name] = ms;
                double avg;
                // The first sample becomes the average; after that each sample counts 5 percent,
                // so an average of 10 and a sample of 20 give 10.5.
                AverageMS[name] = AverageMS.TryGetValue(name, out avg) ? avg * 0.95 + ms * 0.05 : ms;
            }
        }
    }
}
