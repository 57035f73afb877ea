/*
 * Anything stored in an IdentifiedObjectCollection is ordered by this Id.
 */
namespace Evmedex;

public interface IIdentified
{
    int Id { get; }
}
