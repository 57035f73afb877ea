/*
 * Poster settings: an output path and the longest-side size, which defaults to 224 when no max is
 * given.
 */
namespace Evmedex.Vectors;

public sealed class PosterOptions
{
    private PosterOptions(string path, int max)
    {
        Path = path;
        Max = max;
    }

    public string Path { get; }
    public int Max { get; }

    public static PosterOptions Create(string path, int? max = null) =>
        new(path, max ?? 224);
} 
