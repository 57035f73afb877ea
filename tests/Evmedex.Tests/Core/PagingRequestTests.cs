/*
 * Checks how PagingRequest reads page text of the form index@size and derives its row window. It
 * also checks that PagingResult skips the listing delegate when the count is zero and that it maps
 * the rows of an existing page.
 */
namespace Evmedex.Tests.Core;

public class PagingRequestTests
{
    [Theory]
    [InlineData(null, 0, 20)]
    [InlineData("3", 3, 20)]
    [InlineData("2@10", 2, 10)]
    [InlineData("-7", 0, 7)]
    public void TryParse_ReadsPageIndexAndSize(string? text, int index, int size)
    {
        // Null text gives page 0 with size 20, a bare number is the index, and a negative bare
        // number such as -7 gives index 0 with size 7.
        Assert.True(PagingRequest.TryParse(text!, out var request));
        Assert.Equal((index, size), (request.PageIndex, request.PageSize));
    }

    [Theory]
    [InlineData("2@0")]
    [InlineData("a@3")]
    [InlineData("99999999999@3")]
    public void TryParse_RejectsAZeroSizeAndOtherText(string text)
        => Assert.False(PagingRequest.TryParse(text, out _));

    [Fact]
    public void From_GivesTheRowWindow_AndPagingResultSkipsListingWhenNothingIsCounted()
    {
        var request = PagingRequest.From(2, 10);
        // With index 2 and size 10 the offset is 2 * 10 = 20, and rows count from 1, so the window
        // is rows 21 to 30.
        Assert.Equal((21, 30, 20), (request.StartRow, request.EndRow, request.Offset));

        var listed = false;
        // A count of zero returns the shared Empty instance, and the flag shows the listing
        // delegate was never called.
        Assert.Same(PagingResult<int>.Empty, PagingResult<int>.From(0, _ => 0, _ => { listed = true; return new[] { 1 }; }));
        Assert.False(listed);

        // The conversion keeps the total of 42 and maps each row through the selector.
        var page = PagingResult<string>.From(PagingResult<int>.From(42, new[] { 1, 2 }), i => $"#{i}");
        Assert.Equal(42, page.Total);
        Assert.Equal(new[] { "#1", "#2" }, page.Rows);
    }
}
