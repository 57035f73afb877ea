/*
 * Turns an image file into a feature vector with an OpenCV DNN network. PreprocessImage reads the
 * image, converts BGR to RGB, resizes it to 224x224, optionally writes a WebP poster, then scales,
 * normalizes and packs the result as a blob. ExtractFeatures feeds that blob to the first input
 * node, runs forward to the first output node and flattens the activations. An unreadable image
 * comes back as a failed result rather than an exception. The extractor owns the Net it receives
 * and disposes it.
 */
using OpenCvSharp;
using OpenCvSharp.Dnn;
using Microsoft.Extensions.Logging;

namespace Evmedex.Vectors.Visions;

internal sealed class AlexNetFeaturesExtractor : IFeaturesExtractor<ImageFeatures>
{
    /// <summary>
    /// Per-channel mean and standard deviation in RGB order, applied after pixels are scaled to
    /// 0..1.
    /// </summary>
    private static readonly Scalar _mean = new(0.485, 0.456, 0.406);
    private static readonly Scalar _std = new(0.229, 0.224, 0.225);
    private static readonly Size _inputSize = new(224, 224);

    /// <summary>
    /// Maps 8-bit values to 0..1, e.g. 255 becomes 1.0 and 128 about 0.502.
    /// </summary>
    private const float _scale = 1.0f / 255.0f;

    private readonly Net _net;
    private readonly string _InputNodeName, _OutputNodeName;

    private readonly ILogger _logger;

    public AlexNetFeaturesExtractor(Net net, string[] inputNodeNames, string[] outputNodeNames, ILogger logger)
    {
        _net = net;
        // Only the first name of each array is used; an empty array throws here.
        _InputNodeName = inputNodeNames[0];
        _OutputNodeName = outputNodeNames[0];
        _logger = logger;
    }

    public string Name => "AlexNet";

    private AmicableResult<ImageBitmap> PreprocessImage(string imagePath, PosterOptions? posterOptions)
    {
        // 载图并转换颜色空间
        using var originalMat = Cv2.ImRead(imagePath, ImreadModes.Color);
        // ImRead gives an empty Mat for a missing or undecodable file, which becomes a failed
        // result instead of an exception.
        if (originalMat.Empty())
        {
            return AmicableResult.Failure<ImageBitmap>(new ArgumentException("无法加载图像: " + imagePath));
        }

        // 记录原始尺寸
        var originalSize = new Size(originalMat.Width, originalMat.Height);

        // 转换为RGB颜色空间
        using var rgbMat = new Mat();
        Cv2.CvtColor(originalMat, rgbMat, ColorConversionCodes.BGR2RGB);

        // 预处理流程
        using var processedImage = new Mat();
        Cv2.Resize(rgbMat, processedImage, _inputSize); // 调整为模型输入尺寸
        if (posterOptions is not null)
        {
            var oPath = posterOptions.Path;
            // An existing directory gets a new GUID-named .webp inside it; an existing file
            // without .webp gets the suffix appended; any other path is used as given.
            if (Directory.Exists(oPath))
            {
                oPath = Path.Combine(oPath, $"{Guid.NewGuid()}.webp");
            }
            else if (File.Exists(oPath) && !oPath.EndsWith(".webp"))
            {
                oPath += ".webp";
            }

            Size aSize;
            // Fits the longest side to Max with integer division, e.g. 1920x1080 with Max 224
            // gives 224x126.
            if (originalSize.Width > originalSize.Height)
            {
                aSize = new Size(posterOptions.Max, posterOptions.Max * originalSize.Height / originalSize.Width);
            }
            else if (originalSize.Height > originalSize.Width)
            {
                aSize = new Size(posterOptions.Max * originalSize.Width / originalSize.Height, posterOptions.Max);
            }
            else
            {
                // A square image gives Max x Max, which with the default 224 matches the model
                // input and takes the reuse branch below.
                aSize = new Size(posterOptions.Max, posterOptions.Max);
            }

            try
            {
                // Reuses the 224x224 model input when sizes match, which avoids a second resize;
                // ImWrite takes BGR, so the RGB input is converted back.
                if (aSize.Width == processedImage.Width && aSize.Height == processedImage.Height)
                {
                    using var bgrImage = processedImage.CvtColor(ColorConversionCodes.RGB2BGR);
                    Cv2.ImWrite(oPath, bgrImage, [
                        new ImageEncodingParam(ImwriteFlags.WebPQuality, 32)
                    ]);
                }
                else
                {
                    using var aImage = new Mat();
                    // Resizes from the full-resolution BGR original rather than the 224x224 copy, so
                    // quality is not lost.
                    Cv2.Resize(originalMat, aImage, aSize, interpolation: InterpolationFlags.Cubic);
                    Cv2.ImWrite(oPath, aImage, [
                        new ImageEncodingParam(ImwriteFlags.WebPQuality, 32)
                    ]);
                }
            }
            catch (Exception ex)
            {
                // Poster errors are only logged, so features are still extracted when the poster
                // cannot be written.
                _logger.LogError(ex, $"保存海报失败：{posterOptions.Path}");
            }
        }

        // 归一化处理
        using var scaled = new Mat();
        // Converts to three-channel 32-bit float while multiplying by _scale.
        processedImage.ConvertTo(scaled, MatType.CV_32FC3, _scale);

        // Subtracts the mean and divides by the standard deviation on the three-channel image, so
        // each channel gets its own values, before it becomes the blob.
        Cv2.Subtract(scaled, _mean, scaled);
        Cv2.Divide(scaled, _std, scaled);
        // scaleFactor 1 and swapRB false because scaling and RGB order are already done; the size
        // already matches, so the result is a 1x3x224x224 NCHW blob.
        var normalized = CvDnn.BlobFromImage(
            image: scaled,
            scaleFactor: 1.0,
            size: _inputSize,
            swapRB: false,
            crop: false);

        // The blob is owned by ImageBitmap and freed when the caller disposes it.
        return AmicableResult.From(
            new ImageBitmap(
                image: normalized,
                originalSize: originalSize)
        );
    }

    /// <summary>
    /// SetInput and Forward work on the one shared Net, so calls on a single instance must not
    /// overlap.
    /// </summary>
    public AmicableResult<ImageFeatures> ExtractFeatures(string imagePath, PosterOptions? posterOptions = null)
    {
        // 预处理图像
        var pI = PreprocessImage(imagePath, posterOptions);
        if (!pI.IsSuccess)
        {
            // Passes on the exception from preprocessing, such as the unloadable-image error.
            return AmicableResult.Failure<ImageFeatures>(pI.Exception);
        }

        // Disposing the bitmap frees the input blob once the forward pass is done.
        using var bitmap = pI.Result;

        // 指定输入节点
        _net.SetInput(bitmap.Image, _InputNodeName);

        // 前向传播
        using var output = _net.Forward(_OutputNodeName);

        // 特征向量则为输出层的激活值
        output.GetArray(out float[] data);

        // The feature vector is the output layer's activations flattened, paired with the source
        // image's original size.
        return AmicableResult.From(new ImageFeatures(bitmap.OriginalSize, data));
    }

    public void Dispose()
    {
        // Disposes the Net handed over by the builder, so the extractor must not be used
        // afterwards.
        _net?.Dispose();
    }
}
