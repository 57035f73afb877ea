/*
 * Exception carrying a message and an optional inner exception, built by the Failure factories.
 */
namespace Evmedex;

using System;

public sealed class GeneralException : Exception
{
    public GeneralException(string message) : base(message)
    {
    }

    public GeneralException(string message, Exception? innerException) : base(message, innerException)
    {
    }
}
