/*
 * Computes a longitude/latitude bounding box for any supported geo object. A box already stored on
 * the object is returned as is. Otherwise, single geometries scan their positions for minimum and
 * maximum values, after nested coordinate arrays are flattened. Collections and features compute a
 * box for each member, recursing where needed, and merge those boxes into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.GeoObjects
{
		/// <summary>
		/// Geo Objekterweiterungen
		/// </summary>
		public static class GeoObjectExtensions
	{
		/// <summary>
		/// Die Bounding Box berechnen
		/// </summary>
		/// <param name="obj">Das zu untersuchende Objekt</param>
		/// <returns>Die Bounding Box</returns>
		public static GeoBoundingBox CalculateBoundingBox(this GeoObject obj)
		{
			ArgumentNullException.ThrowIfNull(obj, nameof(obj));

			// diese Daten sind schon berechnet
			if (obj.BoundingBox != null)
				return obj.BoundingBox;

			// A point yields a zero-size box with both corners on the point. For a feature
			// collection, each feature's geometry is used rather than any box stored on the
			// feature itself.
			return obj switch
			{
				GeoPoint p => new GeoBoundingBox(p.Coordinates.Longitude, p.Coordinates.Latitude, p.Coordinates.Longitude, p.Coordinates.Latitude),
				GeoPointCollection m => m.Coordinates.AggregateBoundingBox(),
				GeoLineString l => l.Coordinates.AggregateBoundingBox(),
				GeoLineStringCollection l => l.Coordinates.SelectMany(x => x).AggregateBoundingBox(),
				GeoPolygon p => p.Coordinates.SelectMany(x => x).AggregateBoundingBox(),
				GeoPolygonCollection p => p.Coordinates.SelectMany(x => x).SelectMany(x => x).AggregateBoundingBox(),
				GeoCollection c => c.Geometries.Select(x => x.CalculateBoundingBox()).Aggregate(),
				GeoFeature f => f.Geometry.CalculateBoundingBox(),
				GeoFeatureCollection f => f.Features.Select(x => x.Geometry.CalculateBoundingBox()).Aggregate(),
				_ => throw new NotSupportedException("The type " + obj.GetType().Name + " is not supported."),
			};
		}

		private static GeoBoundingBox Aggregate(this IEnumerable<GeoBoundingBox> boundingBoxes)
		{
			ArgumentNullException.ThrowIfNull(boundingBoxes, nameof(boundingBoxes));

			// Seeded with opposite extremes so the first box replaces them. On an empty sequence
			// the result stays inverted, with west greater than east.
			double east = double.MinValue;
			double west = double.MaxValue;
			double north = double.MinValue;
			double south = double.MaxValue;

			foreach (var box in boundingBoxes)
			{
				// Example: boxes spanning west -5 to east 3 and west 1 to east 10 merge to west
				// -5, east 10.
				east = Math.Max(east, box.East);
				west = Math.Min(west, box.West);
				north = Math.Max(north, box.North);
				south = Math.Min(south, box.South);
			}

			return new GeoBoundingBox(west, south, east, north);
		}

		private static GeoBoundingBox AggregateBoundingBox(this IEnumerable<GeoPosition> positions)
		{
			ArgumentNullException.ThrowIfNull(positions, nameof(positions));

			// Same seeding as Aggregate. Empty input gives an inverted box with min above max.
			double minLon = double.MaxValue, minLat = double.MaxValue;
			double maxLon = double.MinValue, maxLat = double.MinValue;

			foreach (var coord in positions)
			{
				minLon = Math.Min(minLon, coord.Longitude);
				minLat = Math.Min(minLat, coord.Latitude);
				maxLon = Math.Max(maxLon, coord.Longitude);
				maxLat = Math.Max(maxLat, coord.Latitude);
			}

			// The arguments follow the same west, south, east, north order as the constructor call
			// in Aggregate.
			return new GeoBoundingBox(minLon, minLat, maxLon, maxLat);
		}
	}
}
