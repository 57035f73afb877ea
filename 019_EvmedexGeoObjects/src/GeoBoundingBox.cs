namespace Evmedex.GeoObjects
{
	/// <summary>
	/// A bounding box in degrees, in GeoJSON's order west, south, east, north.
	/// </summary>
	public sealed class GeoBoundingBox(double west, double south, double east, double north)
	{
		public double West { get; } = west;

		public double South { get; } = south;

		public double East { get; } = east;

		public double North { get; } = north;
	}
}
