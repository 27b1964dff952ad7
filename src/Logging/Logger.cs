/*
 * Interface for log sinks with start, write and end calls.
 */
using System;

namespace FenvaVia.Logging
{
    interface Logger
    {
        void StartLogging();
        void Log(String log);
        void EndLogging();
    }
}
