/*
 * Declares an empty internal marker attribute, Microsoft.CodeAnalysis.EmbeddedAttribute, which
 * holds no data.
 */
using System;

namespace Microsoft.CodeAnalysis {
    internal sealed class EmbeddedAttribute:Attribute {
        public EmbeddedAttribute() { }
    }
}
