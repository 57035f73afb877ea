/*
 * Registers named providers by service and implementation type, either generically or through Type
 * objects.
 */
using System;

namespace Evmedex;

public interface IProvidersConfigurator
{
	IProvidersConfigurator Add<T,TImp>( string name )
			where	T: class
			where	TImp: class, T;
	IProvidersConfigurator Add( string name, Type providerType, Type instanceType );
}
