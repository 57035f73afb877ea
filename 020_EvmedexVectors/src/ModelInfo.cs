/*
 * JSON descriptor holding the model file path and its input and output node names.
 */
namespace Evmedex.Vectors;

public class ModelInfo
{
    public string? Model { get; set; }
    public string[]? InputNodeNames { get; set; }
    public string[]? OutputNodeNames { get; set; }
}
