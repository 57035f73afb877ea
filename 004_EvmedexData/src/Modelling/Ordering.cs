/*
 * Ordering values Ascent and Descent; Ascent is zero, the default.
 */
namespace Evmedex.Data.Modelling;

public enum Ordering
{
    Ascent,
    Descent,
}
