/*
 * Hands out at most one session at a time per builder, in either read-only or writable mode, and
 * returns that same session on every later call until Reset clears it. The first call fixes the
 * mode, and asking for the other mode throws InvalidOperationException.
 */
using Evmedex.Data;
using System;

#nullable enable

namespace Evmedex.Internal
{
    sealed class LocalSQLSessionBuilderWrapper : ILocalSQLSessionBuilder
    {
        private readonly ILocalSQLSessionBuilder _Source;
        private LocalSQLSessionWrapper? _Current;

        public LocalSQLSessionBuilderWrapper(ILocalSQLSessionBuilder source)
        {
            _Source = source;
        }

        #region Implementation of ILocalSQLSessionBuilder ############################################################

        public string Path => _Source.Path;

        public DatabaseFeatures Features => _Source.Features;

        public ISQLSession GetReadonlySession()
        {
            if (_Current is null)
                _Current = new LocalSQLSessionWrapper(this, _Source.GetReadonlySession(), true);
            else if (!_Current.IsReadonly)
                throw new InvalidOperationException("数据库已创建一项非只读访问的实例");
            return _Current;
        }

        /// <summary>
        /// The creation argument is used only when no session exists yet. Later calls return the
        /// cached session and ignore it.
        /// </summary>
        public ISQLSession GetSession(ILocalCreation creation)
        {
            if (_Current is null)
                _Current = new LocalSQLSessionWrapper(this, _Source.GetSession(creation), false);
            else if (_Current.IsReadonly)
                throw new InvalidOperationException("数据库已创建一项只读访问的实例");
            return _Current;
        }
        #endregion

        /// <summary>
        /// Called from the session wrapper's Dispose, so the next Get call builds a new session in
        /// either mode.
        /// </summary>
        public void Reset()
        {
            _Current = null;
        }
    }
}
