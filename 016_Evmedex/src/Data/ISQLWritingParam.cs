/*
 * Writing parameter for one value: type name, NotNull flag, an int ReaderIndex and an optional
 * comment.
 */
using System;

namespace Evmedex.Data
{
    public interface ISQLWritingParam
    {
        string Type { get; }

        bool NotNull { get; }

        int ReaderIndex { get; }

        string? Comment { get; }
    }
}
