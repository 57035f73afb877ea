/*
 * Registers the AlexNet extractor builder as a keyed singleton under "AlexNet", so consumers
 * resolve it by that key.
 */
using Microsoft.Extensions.DependencyInjection;
using Evmedex.Vectors.Visions;

namespace Evmedex.Vectors;

public static class Extensions
{
    public static IServiceCollection UseAlexNet(this IServiceCollection services) =>
        services.AddKeyedSingleton<IFeaturesExtractorBuilder<ImageFeatures>, AlexNetFeaturesExtractorBuilder>("AlexNet");
}
