using System;
using System.Collections.Generic;
using System.Globalization;
using Shared.Utils;

namespace Logic.Metrics
{
    /// <summary>
    /// Collects the gameplay statistics events of one game. Nothing is sent anywhere: when the game
    /// finishes, each event is written to the log as its text line and the list starts again.
    /// </summary>
    public class MetricsManager
    {
        private static MetricsManager instance;
        public static MetricsManager Instance { get { return instance; } }

        private List<IMetricsEvent> events = new List<IMetricsEvent>();
        public IList<IMetricsEvent> Events { get { return events.AsReadOnly(); } }

        public static void Create()
        {
            instance = new MetricsManager();
        }

        public static void Destroy()
        {
            instance = null;
        }

        public void AddMetricsEvent(IMetricsEvent metricsEvent)
        {
            events.Add(metricsEvent);
        }

        public void GameFinished()
        {
            foreach (IMetricsEvent metricsEvent in events)
            {
                Log.WriteLine("Metrics: " + metricsEvent.SaveToString());
            }
            events.Clear();
        }

        /// <summary>
        /// Event lines are written with the invariant culture, so they read back the same anywhere.
        /// </summary>
        internal static string Join(params object[] values)
        {
            return string.Join(";", Array.ConvertAll(values, v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        internal static bool TryParse(string text, out float value)
        {
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
