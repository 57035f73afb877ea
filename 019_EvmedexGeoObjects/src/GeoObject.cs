using System.Text.Json.Serialization;

namespace Evmedex.GeoObjects
{
	/// <summary>
	/// A GeoJSON object: a geometry, a feature or a feature collection.
	/// </summary>
	[JsonConverter(typeof(GeoObjectConverter))]
	public abstract class GeoObject
	{
		/// <summary>
		/// The stored bounding box (GeoJSON "bbox"), or null when none is stored.
		/// </summary>
		public GeoBoundingBox? BoundingBox { get; set; }
	}
}
