/*
 * Load methods Push, HttpGet and HttpPost; Push is the zero default.
 */
namespace Evmedex.Data.Modelling;

public enum LoadMethod
{
    Push,
    HttpGet,
    HttpPost,
}
