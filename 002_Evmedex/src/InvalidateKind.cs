/*
 * Lists None, Error, Warning, Hint and Info, numbered 0 to 4 in declaration order.
 */
namespace Evmedex;

public enum InvalidateKind
{
	None,
	Error,
	Warning,
	Hint,
	Info
}
