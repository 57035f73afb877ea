/*
 * Binds a short to the TDengine SMALLINT type as a one-row multi-bind backed by unmanaged memory.
 * Any other value goes to BindNull.
 */
using Evmedex.Data.TDengine.Taos.Driver;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Evmedex.Data.TDengine.Taos
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:命名样式", Justification = "<挂起>")]
    internal sealed class ShortTaosType : TDengineType
    {
        public ShortTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_SMALLINT, System.Data.DbType.Int16, typeof(short))
        {
            
        }

        internal unsafe override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            // Only a boxed short matches; an int such as 5, or null, goes to BindNull with no
            // conversion.
            if (value is not short num)
                return BindNull(occupancies);

            nint p = Marshal.AllocHGlobal(TDengineConstant.Int16Size);
            // Bytes follow machine order; 258 gives 02 01 on little-endian.
            byte[] data = BitConverter.GetBytes(num);
            Marshal.Copy(data, 0, p, data.Length);
            // Not freed here; whoever holds occupancies must release it.
            occupancies.Add(p);

            TAOS_MULTI_BIND multi = new ()
            {
                num = 1,
                buffer_type = (int)_TDengineDataType,
                buffer = p,
                buffer_length = (UIntPtr)TDengineConstant.Int16Size
            };

            return multi;
        }
    }
}
