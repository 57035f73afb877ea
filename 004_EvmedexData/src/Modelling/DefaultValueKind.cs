/*
 * Classifies default value sources; None is the enum's zero default.
 */
namespace Evmedex.Data.Modelling;

public enum DefaultValueKind
{
    None,
    Sequence,
    Expresion,
    Function,
    Literal,
}
