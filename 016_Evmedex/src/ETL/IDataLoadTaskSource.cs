/*
 * One source of a load task: the data source, either a fixed Table or a TablePattern regex, an
 * optional TableFormat, a Using flag, an optional fixed date range or Interval-based range
 * settings, and extra named properties, which the standalone form matches case-insensitively.
 */
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Evmedex.ETL
{
    public interface IDataLoadTaskSource
    {
        IDataSource Source { get; }

        string? Table { get; }

        Regex? TablePattern { get; }

        string? Comment { get; }

        string? TableFormat { get; }

        bool Using { get; }

        DateTime? RangeStart { get; }

        DateTime? RangeEnd { get; }

        string? RangeStartFormat { get; }

        Interval? RangeStartAdvance { get; }

        Interval? RangeStartPostpone { get; }

        Interval? RangeLength { get; }

        NameValueCollection Properties { get; }
    }
}
