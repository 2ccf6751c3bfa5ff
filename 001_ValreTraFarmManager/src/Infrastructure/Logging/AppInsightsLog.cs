/*
 * ILog backed by Application Insights: only the Error overloads send anything, each as tracked
 * exception telemetry.
 */
using Microsoft.ApplicationInsights;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Infrastructure.Logging
{
    class AppInsightsLog : ILog
    {
        private readonly TelemetryClient telemetryClient;

        public AppInsightsLog(TelemetryClient telemetryClient)
        {
            this.telemetryClient = telemetryClient;
        }

        public void Info(string format, params object[] args)
        {
        }

        public void Warn(string format, params object[] args)
        {
        }

        public void Error(Exception exception, IDictionary<string, string> properties = null) { telemetryClient.TrackException(exception, properties); }

        public void Error(Exception exception, string format, params object[] args)
        {
            // The formatted message travels as the exception's "Info" property; a malformed format
            // string throws FormatException before anything is tracked.
            var properties = new Dictionary<string, string> { { "Info", string.Format(format, args) } };
            telemetryClient.TrackException(exception, properties);
        }
    }
}
