/*
 * Extension method that wraps a recirculating context in a new Recirculator.
 */
namespace Evmedex.Collections {
    public static class RecirculatorExtension {
        public static IRecirculator<T> CreateRecirculator<T>(this IRecirculatingContext<T> context) {
            return new Recirculator<T>(context);
        }
    }
}
