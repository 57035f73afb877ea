/*
 * Exposes a read-only Name string for types that carry a name.
 */
namespace Evmedex.Collections;
public interface INamed
{
    string Name { get; }
}
