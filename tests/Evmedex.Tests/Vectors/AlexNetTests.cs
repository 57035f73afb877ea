/*
 * Tests the AlexNet feature extractor against a hand-built ONNX model small enough to check by
 * hand. Each build writes the model bytes to the path the extractor loads from, resolves the keyed
 * builder from a service collection, and builds it. One test checks the feature values, the
 * original size and the written poster for a flat-colour image. The other checks that a missing
 * image and a corrupt model come back as failure results. OpenCvFact skips both tests outside
 * linux-x64.
 */
using System.Runtime.InteropServices;
using System.Text;
using Evmedex.Vectors;
using Evmedex.Vectors.Visions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using OpenCvSharp;

namespace Evmedex.Tests.Vectors;

/// <summary>
/// OpenCvSharp's native runtime is served for linux-x64 only, so these tests are skipped elsewhere.
/// </summary>
public sealed class OpenCvFactAttribute : FactAttribute
{
    public OpenCvFactAttribute()
    {
        if (!OperatingSystem.IsLinux() || RuntimeInformation.ProcessArchitecture != Architecture.X64)
            Skip = "OpenCvSharp's native runtime is served for linux-x64 only";
    }
}

public class AlexNetTests
{
    /// <summary>
    /// models/alexnet.onnx sits beside the assembly that defines IFeaturesExtractor&lt;&gt;; Build
    /// overwrites it, so the extractor loads whatever bytes the test passes in.
    /// </summary>
    private static readonly string _modelPath = Path.Combine(
        Path.GetDirectoryName(typeof(IFeaturesExtractor<>).Assembly.Location)!, "models", "alexnet.onnx");

    private static AmicableResult<IFeaturesExtractor<ImageFeatures>> Build(byte[] model)
    {
        File.WriteAllBytes(_modelPath, model);
        var services = new ServiceCollection().UseAlexNet().BuildServiceProvider();
        return services.GetRequiredKeyedService<IFeaturesExtractorBuilder<ImageFeatures>>("AlexNet").Build(NullLogger.Instance);
    }

    [OpenCvFact]
    public void ExtractFeatures_GivesNormalisedChannelMeansSizeAndPoster()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var image = Path.Combine(dir, "photo.png");
        // The image is 300 rows by 200 columns in one colour, given in OpenCV's BGR order: blue
        // 10, green 100, red 200.
        using (var mat = new Mat(300, 200, MatType.CV_8UC3, new Scalar(10, 100, 200)))
            Cv2.ImWrite(image, mat);

        var built = Build(TinyModel());
        Assert.True(built.IsSuccess, built.Exception?.ToString());
        using var extractor = built.Result;
        var features = extractor.ExtractFeatures(image, PosterOptions.Create(dir));

        Assert.True(features.IsSuccess, features.Exception?.ToString());
        // The tiny model averages each channel: RGB order, scaled to 0..1, less the ImageNet mean, over its deviation.
        float[] expected = [(200 / 255f - 0.485f) / 0.229f, (100 / 255f - 0.456f) / 0.224f, (10 / 255f - 0.406f) / 0.225f];
        Assert.Equal(expected.Length, features.Result.FeatureVector.Length);
        // For red: (200/255 - 0.485) / 0.229 = (0.784 - 0.485) / 0.229, about 1.31, which is
        // checked to within 0.01.
        for (var i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], features.Result.FeatureVector[i], 0.01f);
        // Size takes width first, so the image, 200 wide and 300 high, reads as (200, 300).
        Assert.Equal(new Size(200, 300), features.Result.OriginalSize);
        using var poster = Cv2.ImRead(Assert.Single(Directory.GetFiles(dir, "*.webp")));
        // The poster is 224 high with its width scaled to match: 200 / 300 × 224 ≈ 149.3, which
        // gives 149.
        Assert.Equal(new Size(149, 224), poster.Size());
        // At takes row then column, so this pixel lies inside the poster; in BGR, Item0 is blue
        // and Item2 is red.
        var pixel = poster.At<Vec3b>(100, 70);
        Assert.True(pixel.Item0 < pixel.Item2, $"the poster keeps blue {pixel.Item0} below red {pixel.Item2}");
        Directory.Delete(dir, true);
    }

    [OpenCvFact]
    public void MissingImageAndCorruptModel_GiveFailureResults()
    {
        var built = Build(TinyModel());
        Assert.True(built.IsSuccess, built.Exception?.ToString());
        using (var extractor = built.Result)
            Assert.False(extractor.ExtractFeatures(Path.Combine(Path.GetTempPath(), "no-such-image.png")).IsSuccess);

        // Bytes that are not a model make Build itself report failure.
        Assert.False(Build("not an onnx model"u8.ToArray()).IsSuccess);
    }

    /// <summary>
    /// An ONNX model (protobuf written by hand): input 1x3x224x224 → GlobalAveragePool → Flatten → output 1x3.
    /// </summary>
    private static byte[] TinyModel()
    {
        // Protobuf base-128 varint: seven bits per byte, lowest group first, with the high bit set
        // on every byte but the last. For example, 300 gives 0xAC and then 0x02.
        static byte[] Varint(ulong v)
        {
            var bytes = new List<byte>();
            for (; v >= 0x80; v >>= 7)
                bytes.Add((byte)(v | 0x80));
            bytes.Add((byte)v);
            return [.. bytes];
        }
        // The field key with wire type 0 (varint), followed by the value as a varint.
        static byte[] Int(int field, long value) => [.. Varint((ulong)field << 3), .. Varint((ulong)value)];
        static byte[] Bytes(int field, params byte[][] parts)
        {
            byte[] payload = [.. parts.SelectMany(p => p)];
            // Wire type 2: the key, then the payload length as a varint, then the payload, which
            // lets messages nest inside each other.
            return [.. Varint((ulong)field << 3 | 2), .. Varint((ulong)payload.Length), .. payload];
        }
        static byte[] Text(int field, string value) => Bytes(field, Encoding.UTF8.GetBytes(value));
        // NodeProto: input 1, output 2, op_type 4.
        static byte[] Node(string op, string input, string output) => Bytes(1, Text(1, input), Text(2, output), Text(4, op));
        // ValueInfoProto: name 1, type 2 → tensor_type 1 → elem_type 1 (FLOAT), shape 2 → dim 1 → dim_value 1.
        static byte[] Value(int field, string name, params long[] dims) => Bytes(field, Text(1, name),
            Bytes(2, Bytes(1, Int(1, 1), Bytes(2, [.. dims.Select(d => Bytes(1, Int(1, d)))]))));

        // GraphProto: node 1, name 2, input 11, output 12.
        var graph = Bytes(7, Node("GlobalAveragePool", "input", "pooled"), Node("Flatten", "pooled", "output"),
            Text(2, "tiny"), Value(11, "input", 1, 3, 224, 224), Value(12, "output", 1, 3));
        // ModelProto: ir_version 1, graph 7, opset_import 8 → version 2.
        return [.. Int(1, 7), .. graph, .. Bytes(8, Int(2, 13))];
    }
}
