/*
 * Declares Class1, an empty public class with no members.
 */
namespace Evmedex.Data.Oracle
{
    public class Class1
    {
    }
}
