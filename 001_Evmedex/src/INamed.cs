/*
 * Exposes a String Name property for types that carry a name.
 */
using System;

namespace Evmedex {
    public interface INamed {
        String Name { get; }
    }
}
