/*
 * Result of one task run: scheme id, source id, task and table names, finish time, nullable
 * LastTimePoint and LastIdPoint, success flag and error message, record count, Elapsed and RPS.
 */
using System;

namespace Evmedex.ETL
{
    public interface IDataLoadTaskLoadRecord
    {
        int SchemeId { get; }

        int Source { get; }

        string TaskName { get; }

        string TableName { get; }

        DateTime FinishedTime { get; }

        DateTime? LastTimePoint { get; }

        long? LastIdPoint { get; }

        bool IsSuccess { get; }

        string ErrorMessage { get; }

        long Records { get; }

        double Elapsed { get; }

        double RPS { get; }
    }
}
