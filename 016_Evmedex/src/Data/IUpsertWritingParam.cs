/*
 * An ITableWritingParam with an IsKey flag, used by upsert destinations.
 */
namespace Evmedex.Data
{
    public interface IUpsertWritingParam : ITableWritingParam, ISQLWritingParam
    {
        bool IsKey { get; }
    }
}
