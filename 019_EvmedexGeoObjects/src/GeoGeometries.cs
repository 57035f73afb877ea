namespace Evmedex.GeoObjects
{
	/// <summary>
	/// GeoJSON Point.
	/// </summary>
	public sealed class GeoPoint(GeoPosition coordinates) : GeoObject
	{
		public GeoPosition Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON MultiPoint.
	/// </summary>
	public sealed class GeoPointCollection(IReadOnlyList<GeoPosition> coordinates) : GeoObject
	{
		public IReadOnlyList<GeoPosition> Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON LineString.
	/// </summary>
	public sealed class GeoLineString(IReadOnlyList<GeoPosition> coordinates) : GeoObject
	{
		public IReadOnlyList<GeoPosition> Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON MultiLineString.
	/// </summary>
	public sealed class GeoLineStringCollection(IReadOnlyList<IReadOnlyList<GeoPosition>> coordinates) : GeoObject
	{
		public IReadOnlyList<IReadOnlyList<GeoPosition>> Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON Polygon: the outer ring, then its holes.
	/// </summary>
	public sealed class GeoPolygon(IReadOnlyList<IReadOnlyList<GeoPosition>> coordinates) : GeoObject
	{
		public IReadOnlyList<IReadOnlyList<GeoPosition>> Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON MultiPolygon.
	/// </summary>
	public sealed class GeoPolygonCollection(IReadOnlyList<IReadOnlyList<IReadOnlyList<GeoPosition>>> coordinates) : GeoObject
	{
		public IReadOnlyList<IReadOnlyList<IReadOnlyList<GeoPosition>>> Coordinates { get; } = coordinates;
	}

	/// <summary>
	/// GeoJSON GeometryCollection.
	/// </summary>
	public sealed class GeoCollection(IReadOnlyList<GeoObject> geometries) : GeoObject
	{
		public IReadOnlyList<GeoObject> Geometries { get; } = geometries;
	}

	/// <summary>
	/// GeoJSON Feature.
	/// </summary>
	public sealed class GeoFeature(GeoObject geometry) : GeoObject
	{
		public GeoObject Geometry { get; } = geometry;
	}

	/// <summary>
	/// GeoJSON FeatureCollection.
	/// </summary>
	public sealed class GeoFeatureCollection(IReadOnlyList<GeoFeature> features) : GeoObject
	{
		public IReadOnlyList<GeoFeature> Features { get; } = features;
	}
}
