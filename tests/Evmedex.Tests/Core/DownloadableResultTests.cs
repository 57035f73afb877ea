/*
 * Tests DownloadableResult. It saves content to a file and loads it back, and refuses a file name
 * that escapes the target folder. It also builds a result from an HTTP response and maps file
 * extensions to media types. Each test instance gets its own temporary folder, which Dispose
 * deletes.
 */
using System.Net;
using System.Net.Http.Headers;

namespace Evmedex.Tests.Core;

public sealed class DownloadableResultTests : IDisposable
{
    private readonly string _Folder = Directory.CreateTempSubdirectory("evmedex-").FullName;

    public void Dispose() => Directory.Delete(_Folder, true);

    [Fact]
    public void Content_RoundTripsThroughAFile()
    {
        // The content type comes from the extension regardless of case, so "report.PDF" gives
        // application/pdf. ToFile returns the saved path.
        var saved = DownloadableResult.FromContent([1, 2, 3], "report.PDF").ToFile(_Folder);
        // With delete: true the file is removed after loading, which the last assert checks.
        var loaded = DownloadableResult.FromFile(saved, delete: true);
        Assert.Equal(("report.PDF", "application/pdf"), (loaded.FileName, loaded.ContentType));
        Assert.Equal(new byte[] { 1, 2, 3 }, loaded.Content);
        Assert.False(File.Exists(saved));
    }

    [Fact]
    public void ToFile_RejectsANameThatLeavesTheFolder()
        => Assert.Throws<ArgumentException>(() => new DownloadableResult("../database/x.txt", "text/plain", []).ToFile(Path.Combine(_Folder, "data")));

    [Theory]
    [InlineData("attachment; filename=\"q.csv\"", "q.csv")]
    [InlineData(null, "report.pdf")]
    public async Task FromHttpResponce_NamesTheFile(string? disposition, string fileName)
    {
        using var response = new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new ByteArrayContent([7]),
            RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://localhost/files/report?v=1"),
        };
        response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
        if (disposition != null)
            response.Content.Headers.ContentDisposition = ContentDispositionHeaderValue.Parse(disposition);
        var result = await DownloadableResult.FromHttpResponce(response);
        Assert.Equal(fileName, result.Result!.FileName);
        Assert.Equal(new byte[] { 7 }, result.Result.Content);
    }

    [Fact]
    public async Task FromHttpResponce_FailsOnAnErrorStatusOrAMissingMediaType()
    {
        using var error = new HttpResponseMessage(HttpStatusCode.NotFound);
        // Failures come back as a faulted result rather than an exception.
        Assert.True((await DownloadableResult.FromHttpResponce(error)).IsFaulted);
        using var untyped = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent([7]) };
        // A success status alone is not enough: content with no Content-Type header is faulted as
        // well.
        Assert.True((await DownloadableResult.FromHttpResponce(untyped)).IsFaulted);
    }

    [Theory]
    [InlineData(".PDF", "application/pdf")]
    [InlineData("txt", "text/plain")]
    [InlineData("", "application/octet-stream")]
    [InlineData("xyz", "application/octet-stream")]
    public void GetContentType_MapsExtensions(string extension, string contentType)
        => Assert.Equal(contentType, DownloadableResult.GetContentType(extension));
}
