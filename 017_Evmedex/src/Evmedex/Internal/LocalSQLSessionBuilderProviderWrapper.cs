/*
 * Caches local database session builders by path in front of another provider, so repeated
 * requests for one path return the same builder object. Name, description and modeler come
 * straight from the source, and only Get adds behaviour.
 */
using Evmedex.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

#nullable enable

namespace Evmedex.Internal
{
    sealed class LocalSQLSessionBuilderProviderWrapper : ILocalSQLSessionBuilderProvider
    {
        private readonly ILocalSQLSessionBuilderProvider _Source;
        private readonly IDictionary<string, ILocalSQLSessionBuilder> _SessionBuilders;

        public LocalSQLSessionBuilderProviderWrapper(ILocalSQLSessionBuilderProvider source)
        {
            _Source = source;
            // On Windows, paths match ignoring case under the current culture, so C:\Data\a.db and
            // c:\data\A.DB share one builder. On other platforms case matters.
            if (Environment.OSVersion.Platform is PlatformID.Win32NT)
                _SessionBuilders = new ConcurrentDictionary<string, ILocalSQLSessionBuilder>(StringComparer.CurrentCultureIgnoreCase);
            else
                _SessionBuilders = new ConcurrentDictionary<string, ILocalSQLSessionBuilder>();
        }

        public string Description => _Source.Description;

        public Data.Modelling.IModeler? Modeler => _Source.Modeler;

        public string Name => _Source.Name;

        #region Implementation of ILocalSQLSessionBuilderProvider ####################################################

        public ILocalSQLSessionBuilder Get(string path)
        {
            if (_SessionBuilders.TryGetValue(path, out var r))
                return r;
            // On a miss, the source creates a builder before the cache is touched. The cast is
            // valid because the constructor always assigns a ConcurrentDictionary.
            r = _Source.Get(path);
            // If two threads miss the lookup for the same path at once, both get the builder
            // that was stored first.
            return ((ConcurrentDictionary<string, ILocalSQLSessionBuilder>)_SessionBuilders).GetOrAdd(path, r);
        }
        #endregion
    }
}
