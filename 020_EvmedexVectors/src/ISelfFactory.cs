/*
 * Lets an implementing type expose a static Create that returns a result of itself.
 */
namespace Evmedex.Vectors;

public interface ISelfFactory<TS, TSelf> where TSelf : ISelfFactory<TS, TSelf>
{
    static abstract AmicableResult<TSelf> Create(TS args);
}
