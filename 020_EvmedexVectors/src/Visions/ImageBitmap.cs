/*
 * Pairs the normalized input blob with the source image's size; disposing it disposes the blob
 * Mat.
 */
using OpenCvSharp;

namespace Evmedex.Vectors.Visions;

internal sealed class ImageBitmap : IDisposable
{
    public ImageBitmap(Mat image, Size originalSize)
    {
        Image = image;
        OriginalSize = originalSize;
    }

    public Mat Image { get; }
    public Size OriginalSize { get; }

    public void Dispose()
    {
        Image.Dispose();
    }
}
