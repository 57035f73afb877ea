/*
 * Runs one job description of type T against an executing context, either with a blocking Execute
 * or with an ExecuteAsync that takes a CancellationToken; T must be an IDataLoadingJobInfo.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data
{
    public interface IDataLoadingJobExecutor<T>
        where T : IDataLoadingJobInfo
    {
        void Execute(IDataLoadingJobExecutingContext context, T jobInfo);

        Task ExecuteAsync(IDataLoadingJobExecutingContext context, T jobInfo, CancellationToken cancellationToken);
    }
}
