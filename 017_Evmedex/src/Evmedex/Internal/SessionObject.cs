/*
 * Base for session wrappers; only derived classes can construct it.
 */
namespace Evmedex.Internal
{
    partial class SessionObject
    {
        protected SessionObject() { }
    }
}
