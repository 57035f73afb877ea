/*
 * Value transformers: an untyped object-to-object form and a typed TS-to-TD form.
 */
namespace Evmedex.ETL
{
    public interface ITypeTransformer
    {
        object Transform(object source);
    }

    public interface ITypeTransformer<TS, TD>
    {
        TD Transform(TS source);
    }
}
