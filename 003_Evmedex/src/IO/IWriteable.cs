/*
 * Lets an object serialize itself into an IBinaryWriter, synchronously or asynchronously.
 */
namespace Evmedex.IO;

public interface IWriteable
{
    void WriteTo(IBinaryWriter writer);
    Task WriteToAsync(IBinaryWriter writer);
}
