/*
 * Holds the session and source executor that the partial class forwards to; both are fixed at
 * construction.
 */
using Evmedex.Data;
using System.Data.Common;

#nullable enable

namespace Evmedex.Internal
{
    sealed partial class ExecutorWrapper : IExecutor
    {
        private readonly SessionObject _Session;
        private readonly IExecutor _Source;

        public ExecutorWrapper(SessionObject session, IExecutor source)
        {
            _Session = session;
            _Source = source;
        }
    }
}
