/*
 * Contract for turning an image path into features, with optional poster output.
 */
namespace Evmedex.Vectors;

public interface IFeaturesExtractor<TFeature> : IDisposable
{
    public AmicableResult<TFeature> ExtractFeatures(string imagePath, PosterOptions? posterOptions = null);
} 
