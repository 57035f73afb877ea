/*
 * Exposes a single string Key for an object.
 */
using System.Runtime.CompilerServices;

namespace Evmedex;
 
public interface IUniqueness
{
	string Key { get; }
}
