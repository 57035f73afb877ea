/*
 * A data source identified by an int id, with a description.
 */
using Evmedex.Collections;

namespace Evmedex.ETL
{
    public interface IDataSource : IIdentified<int>
    {
        /// <summary>
        /// 描述
        /// </summary>
        string Description { get; }
    }
}
