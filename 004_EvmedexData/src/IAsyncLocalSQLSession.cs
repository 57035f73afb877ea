/*
 * Exposes eight Wait overloads, four returning Task and four returning ValueTask, each taking a
 * callback that receives an ILocalSQLSession. The TA overloads also take an argument typed to
 * match the callback's second parameter.
 */
using System.Threading.Tasks;

namespace Evmedex.Data;

public interface IAsyncLocalSQLSession
{
    Task Wait(Func<ILocalSQLSession, Task> action);
    Task Wait<TA>(TA arg, Func<ILocalSQLSession, TA, Task> action);
    Task<T> Wait<T>(Func<ILocalSQLSession, Task<T>> func);
    Task<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, Task<T>> func);

    ValueTask Wait(Func<ILocalSQLSession, ValueTask> action);
    ValueTask Wait<TA>(TA arg, Func<ILocalSQLSession, TA, ValueTask> action);
    ValueTask<T> Wait<T>(Func<ILocalSQLSession, ValueTask<T>> func);
    ValueTask<T> Wait<TA, T>(TA arg, Func<ILocalSQLSession, TA, ValueTask<T>> func);
}
