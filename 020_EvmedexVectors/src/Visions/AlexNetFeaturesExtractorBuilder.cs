/*
 * Builds the AlexNet extractor from models/alexnet.json beside the executing assembly. It reads a
 * ModelInfo with case-insensitive keys, resolves the model path against the descriptor's folder,
 * loads the ONNX file through OpenCV DNN and wraps the Net in an AlexNetFeaturesExtractor. Missing
 * files, an unusable descriptor and load errors come back as failed results.
 */
using OpenCvSharp.Dnn;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using System.Reflection;

namespace Evmedex.Vectors.Visions;

internal sealed class AlexNetFeaturesExtractorBuilder : IFeaturesExtractorBuilder<ImageFeatures>
{
    public AmicableResult<IFeaturesExtractor<ImageFeatures>> Build(ILogger logger)
    {
        // The descriptor path is based on the assembly's location, not the current working
        // directory.
        var info = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "./models/alexnet.json");
        if (!File.Exists(info))
        {
            return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(
                new FileNotFoundException($"未找到模型描述文件: {info}")
            );
        }

        ModelInfo? model = null;
        Net net;
        try
        {
            using var stream = new StreamReader(info);
            // Blocks on the async read; the case-insensitive option lets keys such as "model" or
            // "Model" both bind.
            model = JsonSerializer.Deserialize<ModelInfo>(stream.ReadToEndAsync().ConfigureAwait(false).GetAwaiter().GetResult(), new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
            });
            if (model is null)
            {
                // Deserialize yields null when the JSON is the literal null, which is reported as
                // a format failure.
                return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(
                    new FileNotFoundException($"模型描述文件不符合期望的格式: {info}")
                );
            }

            // 模型路径相对于描述文件
            model.Model = Path.Combine(Path.GetDirectoryName(info)!, model.Model!);
            // Path.Combine returns an absolute Model unchanged; a null Model throws here and is
            // caught below.
            if (!File.Exists(model.Model))
            {
                return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(
                    new FileNotFoundException($"未找到模型文件: {model.Model}")
                );
            }
        }
        catch (Exception ex)
        {
            // Read, parse and path errors, including JsonException, become a failed result.
            return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(ex);
        }

        try
        {
            // 加载预训练模型
            net = CvDnn.ReadNetFromOnnx(model.Model)!;
            // Reports a null Net as a load failure.
            if (net is null)
            {
                return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(
                    new FileLoadException($"模型文件加载失败: {model.Model}")
                );
            }

            // 设置计算后端
            net.SetPreferableBackend(Backend.OPENCV);
            try
            {
                // The CUDA message is logged whenever this call returns; only an exception
                // switches to the CPU target.
                net.SetPreferableTarget(Target.CUDA_FP16); // 半精度运算
                logger.LogInformation("✅ 已启用CUDA加速。");
            }
            catch (Exception)
            {
                net.SetPreferableTarget(Target.CPU); // 使用CPU运算
            }

            logger.LogInformation("✅ 模型加载成功: " + Path.GetFileName(model.Model));
            // The node-name arrays pass unchecked; the extractor reads element zero of each.
            return AmicableResult.From<IFeaturesExtractor<ImageFeatures>>(
                new AlexNetFeaturesExtractor(net, model.InputNodeNames!, model.OutputNodeNames!, logger)
            );
        }
        catch (Exception e)
        {
            // Errors from reading the ONNX file or configuring the Net become a failed result.
            return AmicableResult.Failure<IFeaturesExtractor<ImageFeatures>>(e);
        }
    }
}
