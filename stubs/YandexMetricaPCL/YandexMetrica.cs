// Stand-in for the YandexMetricaPCL package (not served by a registry here): analytics that write
// each event to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using YandexMetricaPCL.Models;

namespace YandexMetricaPCL
{
    public static class YandexMetrica
    {
        public static IEventReporter Implementation { get; } = new StandardErrorReporter();

        class StandardErrorReporter : IEventReporter
        {
            public void ReportEvent(string message)
            {
                Console.Error.WriteLine("metrica: " + message);
            }

            public void ReportEvent(string message, IDictionary<string, string> parameters)
            {
                Console.Error.WriteLine("metrica: " + message + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
            }
        }
    }
}

namespace YandexMetricaPCL.Models
{
    public interface IEventReporter
    {
        void ReportEvent(string message);
        void ReportEvent(string message, IDictionary<string, string> parameters);
    }
}
