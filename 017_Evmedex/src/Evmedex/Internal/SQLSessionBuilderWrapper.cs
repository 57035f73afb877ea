/*
 * Caches one wrapped session per builder: GetSession returns the same SQLSessionWrapper until that
 * session's Dispose calls Reset. After that, the next call asks the source for a new session.
 */
using Evmedex.Data;

#nullable enable

namespace Evmedex.Internal
{
    sealed class SQLSessionBuilderWrapper : ISQLSessionBuilder
    {
        private readonly ISQLSessionBuilder _Source;
        private SQLSessionWrapper? _Current;

        public SQLSessionBuilderWrapper(ISQLSessionBuilder source)
        {
            _Source = source;
        }

        #region Implementation of ISQLSessionBuilder #################################################################

        public DatabaseFeatures Features => _Source.Features;

        public ISQLSession GetSession() => _Current ?? (_Current = new SQLSessionWrapper(this, _Source.GetSession()));
        #endregion

        public void Reset()
        {
            _Current = null;
        }
    }
}
