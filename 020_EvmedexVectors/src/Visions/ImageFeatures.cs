/*
 * Holds the network's flattened activations and the source image's original size.
 */
using OpenCvSharp;

namespace Evmedex.Vectors.Visions;

public sealed class ImageFeatures(Size originalSize, float[] featureVector)
{
    public Size OriginalSize { get; } = originalSize;
    public float[] FeatureVector { get; } = featureVector;
}
