namespace Evmedex.GeoObjects
{
	/// <summary>
	/// A GeoJSON position: longitude and latitude in degrees.
	/// </summary>
	public readonly struct GeoPosition(double longitude, double latitude)
	{
		public double Longitude { get; } = longitude;

		public double Latitude { get; } = latitude;
	}
}
