/*
 * Maps a Type to an IFieldInfoBuilder; the lookup's nullable return permits a missing entry.
 */
using System;

namespace Evmedex.Data;

public interface IFieldInfoRegistry
{
    void Register(Type fieldType, IFieldInfoBuilder fieldInfoType);
    IFieldInfoBuilder? GetFieldInfoBuilder(Type fieldType);
}
