/*
 * Declares an empty public class with no fields, methods or behaviour.
 */
namespace Evmedex.Data.MySQL
{
    public class Class1
    {
    }
}
