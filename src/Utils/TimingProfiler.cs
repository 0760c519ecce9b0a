/*
 * Entries are created on the first StartTiming for a name and are never removed. One lock guards
 * all entries, so sections may be timed from several threads, but each name holds one start at a
 * time: starting it again before finishing restarts its clock.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace SignsOfLife.Utils
{
    /// <summary>
    /// Named stopwatch sections grouped by category; keeps the last and a running average
    /// duration of each section in milliseconds.
    /// </summary>
    class TimingProfiler
    {
        public class TimingEntry
        {
            public string Name;
            public string Category;
            public double LastMS;
            public double AverageMS;
            public long Samples;
            /// <summary>
            /// -1 means not running; FinishTiming then does nothing.
            /// </summary>
            internal long StartTicks = -1;
        }

        private readonly Dictionary<string, TimingEntry> _entries = new Dictionary<string, TimingEntry>();
        private readonly object _lock = new object();

        public void StartTiming(string name, string category)
        {
            lock (_lock)
            {
                TimingEntry entry;
                if (!_entries.TryGetValue(name, out entry))
                {
                    entry = new TimingEntry { Name = name };
                    _entries.Add(name, entry);
                }
                entry.Category = category;
                entry.StartTicks = Stopwatch.GetTimestamp();
            }
        }

        public void FinishTiming(string name)
        {
            // Read before taking the lock, so time spent waiting for it is not counted.
            long now = Stopwatch.GetTimestamp();
            lock (_lock)
            {
                TimingEntry entry;
                if (!_entries.TryGetValue(name, out entry) || entry.StartTicks < 0)
                    return;
                entry.LastMS = (now - entry.StartTicks) * 1000.0 / Stopwatch.Frequency;
                entry.StartTicks = -1;
                entry.Samples++;
                // Running mean: samples of 2 then 4 ms give 2, then 2 + (4 - 2) / 2 = 3.
                entry.AverageMS += (entry.LastMS - entry.AverageMS) / entry.Samples;
            }
        }
    }
}
