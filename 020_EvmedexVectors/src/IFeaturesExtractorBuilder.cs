/*
 * Contract that builds an extractor with a logger, reporting success or failure.
 */
using Microsoft.Extensions.Logging;

namespace Evmedex.Vectors;

public interface IFeaturesExtractorBuilder<TFeature>
{
    public AmicableResult<IFeaturesExtractor<TFeature>> Build(ILogger logger);
} 
