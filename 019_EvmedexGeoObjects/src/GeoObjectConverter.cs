/*
 * Turns GeoJSON text into a tree of GeoObject subclasses. Read buffers the whole JSON value as a
 * JsonDocument, so ReadObject can look up "type" first wherever it appears in the object.
 * ReadObject then builds the matching class, recursing into geometries, features and feature
 * collections, and reads nested coordinate arrays through ReadList. A "bbox" on any object is read
 * after its contents. Serializing back to GeoJSON throws.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Evmedex.GeoObjects
{
	/// <summary>
	/// Reads GeoJSON text into a <see cref="GeoObject"/> by its "type" member, in any member order.
	/// </summary>
	public sealed class GeoObjectConverter : JsonConverter<GeoObject>
	{
		public override GeoObject Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			using var document = JsonDocument.ParseValue(ref reader);
			return ReadObject(document.RootElement);
		}

		/// <summary>
		/// Only reading is used; writing GeoJSON is not supported.
		/// </summary>
		public override void Write(Utf8JsonWriter writer, GeoObject value, JsonSerializerOptions options)
			=> throw new NotSupportedException("Writing GeoJSON is not supported.");

		private static GeoObject ReadObject(JsonElement element)
		{
			// Type names match case-sensitively, so "point" ends in the JsonException below. A
			// missing member makes GetProperty throw KeyNotFoundException. A FeatureCollection
			// member that is not a Feature fails its cast with InvalidCastException.
			GeoObject obj = element.GetProperty("type").GetString() switch
			{
				"Point" => new GeoPoint(ReadPosition(element.GetProperty("coordinates"))),
				"MultiPoint" => new GeoPointCollection(ReadPositions(element.GetProperty("coordinates"))),
				"LineString" => new GeoLineString(ReadPositions(element.GetProperty("coordinates"))),
				"MultiLineString" => new GeoLineStringCollection(ReadList(element.GetProperty("coordinates"), ReadPositions)),
				"Polygon" => new GeoPolygon(ReadList(element.GetProperty("coordinates"), ReadPositions)),
				"MultiPolygon" => new GeoPolygonCollection(ReadList(element.GetProperty("coordinates"), x => ReadList(x, ReadPositions))),
				"GeometryCollection" => new GeoCollection(ReadList(element.GetProperty("geometries"), ReadObject)),
				"Feature" => new GeoFeature(ReadObject(element.GetProperty("geometry"))),
				"FeatureCollection" => new GeoFeatureCollection(ReadList(element.GetProperty("features"), x => (GeoFeature)ReadObject(x))),
				var type => throw new JsonException("The GeoJSON type " + type + " is not supported."),
			};

			// "bbox" holds all minima, then all maxima: [west, south, east, north], or with altitudes
			// [west, south, low, east, north, high].
			if (element.TryGetProperty("bbox", out var bbox))
			{
				// Half the length finds the first maximum. With 4 numbers, half is 2, so east is
				// bbox[2] and north is bbox[3]. With 6 numbers, half is 3, so they are bbox[3] and
				// bbox[4], and both altitudes are dropped.
				int half = bbox.GetArrayLength() / 2;
				obj.BoundingBox = new GeoBoundingBox(bbox[0].GetDouble(), bbox[1].GetDouble(), bbox[half].GetDouble(), bbox[half + 1].GetDouble());
			}
			return obj;
		}

		/// <summary>
		/// Only the first two numbers are kept, so a third altitude value is dropped.
		/// </summary>
		private static GeoPosition ReadPosition(JsonElement element)
			=> new GeoPosition(element[0].GetDouble(), element[1].GetDouble());

		private static IReadOnlyList<GeoPosition> ReadPositions(JsonElement element)
			=> ReadList(element, ReadPosition);

		/// <summary>
		/// ToList runs every read at once; a lazy Select would touch the JsonDocument after Read
		/// has disposed it.
		/// </summary>
		private static IReadOnlyList<T> ReadList<T>(JsonElement element, Func<JsonElement, T> read)
			=> element.EnumerateArray().Select(read).ToList();
	}
}
