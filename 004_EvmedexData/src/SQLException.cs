/*
 * Wraps a failed SQL call in an exception whose message carries the command text and its parameter
 * values. Throw picks the wrapper: a TimeoutException keeps its type and its original message,
 * while any other error becomes an SQLException that holds the original as its inner exception.
 * BuildMessage lays the text out as a header line, then the command, then a "Parameters:" block
 * with one tab-indented line per value.
 */
using System.Data;
using System.Text;

namespace Evmedex.Data;

/// <summary>
/// 自定义SQL异常类型
/// </summary>
public class SQLException : Exception
{
    internal SQLException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// A null message is replaced by the "SQL Exception:" header, and null args count as an empty
    /// list, so no Parameters block is written.
    /// </summary>
    private static string BuildMessage(string? originalMessage, string command, params object[] args)
    {
        StringBuilder messageBuilder = new StringBuilder(originalMessage ?? "SQL Exception:");
        messageBuilder.AppendLine().Append(command);
        var objArr = args ?? new object[0];
        var objectCount = objArr.Length;
        // A lone argument that is a parameter collection is unpacked into its parameters, so each
        // one gets its own line instead of the collection's ToString text.
        if (objectCount == 1 && objArr[0] is IDataParameterCollection pc) //尝试解析参数集。
        {
            objectCount = pc.Count;
            // An empty collection sets objectCount to zero, so the Parameters block is skipped
            // even though objArr still holds the collection.
            if (objectCount > 0)
            {
                objArr = new object[objectCount];
                for (int i = 0; i < objectCount; i++)
                {
                    objArr[i] = ((System.Collections.IList)pc)[i]!;
                }
            }
        }

        if (objectCount > 0)
        {
            messageBuilder.AppendLine().Append("Parameters:");
            foreach (var o in objArr)
            {
                messageBuilder.AppendLine().Append("\t-> ");
                if (o != null)
                {
                    // For a parameter only its Value is printed, and a null Value prints as NULL;
                    // any other object prints through its ToString.
                    if (o is IDataParameter dp)
                    {
                        messageBuilder.Append(dp.Value ?? "NULL");
                    }
                    else
                    {
                        messageBuilder.Append(o);
                    }
                }
                else
                {
                    messageBuilder.Append("NULL");
                }
            }
        }

        return messageBuilder.ToString();
    }

    /// <summary>
    /// Returns the new exception rather than throwing it, so the caller must throw the result
    /// itself.
    /// </summary>
    public static Exception Throw(Exception innerException, string command, params object[] args)
    {
        if (innerException is TimeoutException t)
        {
            return new TimeoutException(BuildMessage(t.Message, command, args));
        }
        else
        {
            return new SQLException(BuildMessage(null, command, args), innerException);
        }
    }
}
