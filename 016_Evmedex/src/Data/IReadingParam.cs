/*
 * A reading parameter given as a type name, a string value and an optional comment.
 */
using System;

namespace Evmedex.Data
{
    public interface IReadingParam
    {
        string Type { get; }

        string Value { get; }

        string? Comment { get; }
    }
}
