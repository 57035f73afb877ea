/*
 * Extension methods let an IBinaryWriter write any IWriteable by passing itself to that object's
 * own WriteTo or WriteToAsync.
 */
namespace Evmedex.IO
{
    public static class BinaryWriterExtension
    {
        public static void Write(this IBinaryWriter writer, IWriteable writeable)
        {
            writeable.WriteTo(writer);
        }

        public static Task WriteAsync(this IBinaryWriter writer, IWriteable writeable)
        {
            return writeable.WriteToAsync(writer);
        }
    }
}
