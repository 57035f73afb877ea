/*
 * Deserializes GeoJSON text into GeoObject subclasses with System.Text.Json and checks
 * CalculateBoundingBox. It covers one case per GeoJSON type, a given bbox returned as it is, a
 * part's stored bbox used by its collection, and an empty collection. Box turns a bounding box
 * into a (west, south, east, north) tuple for comparison.
 */
using System.Text.Json;
using Evmedex.GeoObjects;

namespace Evmedex.Tests.GeoObjects;

public class GeoObjectTests
{
    static (double, double, double, double) Box(GeoBoundingBox b) => (b.West, b.South, b.East, b.North);

    /// <summary>
    /// The "type" member may come before or after the data; a third coordinate such as 100 plays no
    /// part in the box. For [1,2] and [-3,4] the box is west -3, south 2, east 1, north 4.
    /// </summary>
    [Theory]
    [InlineData("""{"coordinates":[3,5],"type":"Point"}""", "GeoPoint", 3, 5, 3, 5)]
    [InlineData("""{"type":"MultiPoint","coordinates":[[1,2],[-3,4]]}""", "GeoPointCollection", -3, 2, 1, 4)]
    [InlineData("""{"type":"LineString","coordinates":[[10,-1],[12,3,100]]}""", "GeoLineString", 10, -1, 12, 3)]
    [InlineData("""{"coordinates":[[[0,0],[1,1]],[[5,-2],[6,0]]],"type":"MultiLineString"}""", "GeoLineStringCollection", 0, -2, 6, 1)]
    [InlineData("""{"type":"Polygon","coordinates":[[[0,0],[4,0],[4,3],[0,0]]]}""", "GeoPolygon", 0, 0, 4, 3)]
    [InlineData("""{"type":"MultiPolygon","coordinates":[[[[0,0],[1,0],[1,1],[0,0]]],[[[-2,-2],[-1,-2],[-1,-1],[-2,-2]]]]}""", "GeoPolygonCollection", -2, -2, 1, 1)]
    [InlineData("""{"geometries":[{"type":"Point","coordinates":[1,1]},{"type":"LineString","coordinates":[[2,3],[4,-5]]}],"type":"GeometryCollection"}""", "GeoCollection", 1, -5, 4, 3)]
    [InlineData("""{"type":"Feature","properties":{"name":"x"},"geometry":{"coordinates":[7,8],"type":"Point"}}""", "GeoFeature", 7, 8, 7, 8)]
    [InlineData("""{"features":[{"type":"Feature","geometry":{"type":"Point","coordinates":[1,2]},"properties":null},{"geometry":{"type":"Point","coordinates":[-1,5]},"type":"Feature"}],"type":"FeatureCollection"}""", "GeoFeatureCollection", -1, 2, 1, 5)]
    public void GeoJson_IsReadByItsTypeAndBoxed(string json, string kind, double west, double south, double east, double north)
    {
        var obj = JsonSerializer.Deserialize<GeoObject>(json)!;
        Assert.Equal(kind, obj.GetType().Name);
        Assert.Equal((west, south, east, north), Box(obj.CalculateBoundingBox()));
    }

    [Fact]
    public void Bbox_IsReturnedAsGiven()
    {
        var obj = JsonSerializer.Deserialize<GeoObject>("""{"type":"LineString","bbox":[-10,-20,10,20],"coordinates":[[0,0],[1,1]]}""")!;
        // A given bbox is returned as the very same object, not recomputed.
        Assert.Same(obj.BoundingBox, obj.CalculateBoundingBox());
        Assert.Equal((-10d, -20d, 10d, 20d), Box(obj.BoundingBox!));
    }

    [Fact]
    public void StoredBoxOfAPart_IsUsedByItsCollection()
    {
        var obj = JsonSerializer.Deserialize<GeoObject>("""{"type":"GeometryCollection","geometries":[{"type":"Point","coordinates":[0,0]},{"type":"Polygon","bbox":[5,5,9,9],"coordinates":[[[6,6],[7,6],[7,7],[6,6]]]}]}""")!;
        // The polygon's points lie between 6 and 7, but its stored box [5,5,9,9] is used, so east
        // and north are 9; the point at 0,0 sets west and south.
        Assert.Equal((0d, 0d, 9d, 9d), Box(obj.CalculateBoundingBox()));
    }

    [Fact]
    public void EmptyCollection_GivesAnInvertedBox()
    {
        var obj = JsonSerializer.Deserialize<GeoObject>("""{"type":"FeatureCollection","features":[]}""")!;
        // Nothing narrows the starting extremes, so west and south stay at MaxValue and east and
        // north at MinValue.
        Assert.Equal((double.MaxValue, double.MaxValue, double.MinValue, double.MinValue), Box(obj.CalculateBoundingBox()));
    }
}
