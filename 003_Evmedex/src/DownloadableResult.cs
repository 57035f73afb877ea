/*
 * Wraps a file's name, MIME content type and bytes. Instances are built from a local file, part of
 * a file, a byte array or an HTTP response, and ToFile writes them back out. The file-based
 * factories take the content type from the extension through GetContentType. FromHttpResponce
 * takes the type from the response and uses GetExtension to build a file name when none is given.
 * A bad status or missing type on that path comes back as an AmicableResult failure.
 */
namespace Evmedex;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using Utils;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

public sealed class DownloadableResult
{
    public DownloadableResult(string fileName, string contentType, byte[] content)
    {
        this.FileName = fileName;
        this.ContentType = contentType;
        this.Content = content;
    }

    public string FileName { get; set; }

    public string ContentType { get; set; }

    public byte[] Content { get; set; }

    /// <summary>
    /// Without a path, the file is created at FileName relative to the current directory, with no
    /// containment check. With a path, the combined name must resolve inside the folder: FileName
    /// "../x.txt" under "/data" resolves outside it and throws ArgumentException. The return value
    /// is the combined path, not the full path, and File.Create overwrites any existing file.
    /// </summary>
    public string ToFile(string? path = null)
    {
        string filePath = this.FileName;
        if (!string.IsNullOrEmpty(path))
        {
            filePath = Path.Combine(path, filePath);
            var basePath = Path.GetFullPath(path);
            // The trailing separator stops a sibling such as "/data2" from passing the prefix
            // check for "/data".
            if (!Path.EndsInDirectorySeparator(basePath))
                basePath += Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal))
                throw new ArgumentException("The file name must refer to a file inside the given folder.", nameof(path));
        }
        using (var file = File.Create(filePath))
        {
            file.Write(this.Content, 0, this.Content.Length);
        }
        return filePath;
    }

    public static DownloadableResult FromContent(byte[] content, string fileName, string? ext = null)
    {
        // An explicit ext overrides the file name's extension; GetContentType accepts it with or
        // without a leading dot.
        var contentType = GetContentType(ext ?? Path.GetExtension(fileName).ToLower());
        return new DownloadableResult(fileName, contentType, content);
    }
    public static DownloadableResult FromFile(string path, bool delete = false)
    {
        var fileName = Path.GetFileName(path);
        // The whole file is read before the optional delete, so if reading throws the file stays
        // in place.
        var bytes = File.ReadAllBytes(path);
        var contentType = GetContentType(Path.GetExtension(path).ToLower());
        if (delete)
            File.Delete(path);
        return new DownloadableResult(fileName, contentType, bytes);
    }
    public static async Task<DownloadableResult> FromFileAsync(string path, bool delete = false)
    {
        var fileName = Path.GetFileName(path);
        var bytes = await File.ReadAllBytesAsync(path);
        var contentType = GetContentType(Path.GetExtension(path).ToLower());
        if (delete)
            File.Delete(path);
        return new DownloadableResult(fileName, contentType, bytes);
    }
    public static DownloadableResult FromFilePart(string path, int position, int length)
    {
        var fileName = Path.GetFileName(path);
        byte[] bytes;
        using (var file = File.OpenRead(path))
        {
            var buffer = new byte[length];
            file.Seek(position, SeekOrigin.Begin);
            // ReadExactly throws EndOfStreamException when fewer than length bytes remain after
            // position, so a short file gives no partial result.
            file.ReadExactly(buffer);
            bytes = buffer;
        }
        var contentType = GetContentType(Path.GetExtension(path).ToLower());
        return new DownloadableResult(fileName, contentType, bytes);
    }
    public static async Task<DownloadableResult> FromFilePartAsync(string path, int position, int length)
    {
        var fileName = Path.GetFileName(path);
        byte[] bytes;
        using (var file = File.OpenRead(path))
        {
            var buffer = new byte[length];
            file.Seek(position, SeekOrigin.Begin);
            await file.ReadExactlyAsync(buffer);
            bytes = buffer;
        }
        var contentType = GetContentType(Path.GetExtension(path).ToLower());
        return new DownloadableResult(fileName, contentType, bytes);
    }

    /// <summary>
    /// Matches the leading run of non-empty path segments and stops at a query or fragment. Group 1
    /// captures once per segment, so "/files/report?x=1" gives the captures "files" and "report",
    /// while "/" alone does not match.
    /// </summary>
    private static readonly Regex RequestPathPattern =
        new Regex(@"^(?:/([^?#/]+))+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static bool TrySplitRequestPath(string requestPath, [NotNullWhen(true)] out string[]? segments)
    {
        Match match = DownloadableResult.RequestPathPattern.Match(requestPath);
        if (match.Success)
        {
            segments = match.Groups.TryMatches(1);
            return true;
        }
        segments = null;
        return false;
    }

    /// <summary>
    /// A non-success status or a missing Content-Type gives a failed result with status -1 and a
    /// GeneralException message. Otherwise the file name comes from the Content-Disposition header,
    /// then from the last request path segment plus an extension for the type, then from a
    /// generated name plus that extension. The body is read only after the name is fixed.
    /// </summary>
    public static async Task<AmicableResult<DownloadableResult>> FromHttpResponce(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
        {
            var contentType = response.Content.Headers.ContentType?.MediaType;
            if (contentType != null)
            {
                string? fileName = null;
                var contentDisposition = response.Content.Headers.ContentDisposition;
                if (contentDisposition != null)
                {
                    // Attachment and inline are handled alike. Path.GetFileName keeps only the
                    // last component of the header's name, so any directory part sent in the
                    // header is dropped.
                    if (string.Equals(contentDisposition.DispositionType, "attachment", StringComparison.OrdinalIgnoreCase))
                        fileName = Path.GetFileName(contentDisposition.FileName);
                    else if (string.Equals(contentDisposition.DispositionType, "inline", StringComparison.OrdinalIgnoreCase))
                        fileName = Path.GetFileName(contentDisposition.FileName);
                }
                // Also covers a header without a file name, since Path.GetFileName then gives null
                // or an empty string.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = null;
                    var ext = GetExtension(contentType);
                    var requestPath = response.RequestMessage?.RequestUri?.PathAndQuery;
                    if (requestPath != null && TrySplitRequestPath(requestPath, out var segments))
                    {
                        // Example: if the last segment is "report" and the type is image/png, the
                        // name is "report.png"; an unlisted type adds no extension.
                        fileName = segments.Last() + ext;
                    }
                    if (fileName == null)
                    {
                        // Used when the request URI is missing or its path has no segment; the
                        // generated name gets the same extension.
                        fileName = SymbolOptions.From(SymbolMembers.LetterUpper | SymbolMembers.LetterLower | SymbolMembers.Digital, 12).Generate(null) + ext;
                    }
                }
                var bytes = await response.Content.ReadAsByteArrayAsync();
                return AmicableResult.From(new DownloadableResult(fileName, contentType, bytes));
            }
            return AmicableResult.Failure<DownloadableResult>("Http 响应中未包含内容类型。");
        }
        return AmicableResult.Failure<DownloadableResult>($"Http 响应错误：({response.StatusCode})"
            + (response.ReasonPhrase != null ? ", 原因：" + response.ReasonPhrase : string.Empty));
    }

    /// <summary>
    /// Lowercases the media type before matching. An unlisted type gives an empty string, so names
    /// built from it have no extension.
    /// </summary>
    public static string GetExtension(string contentType)
    {
        switch (contentType.ToLower())
        {
            case "image/png": return ".png";
            case "image/jpeg": return ".jpg";
            case "image/jpg": return ".jpg";
            case "image/gif": return ".gif";
            case "image/bmp": return ".bmp";
            case "image/tiff": return ".tiff";
            case "image/webp": return ".webp";
            case "image/svg+xml": return ".svg";
            case "text/plain": return ".txt";
            case "text/html": return ".html";
            case "text/xml": return ".xml";
            case "text/markdown": return ".md";
            case "text/x-markdown": return ".md";
            case "text/js": return ".js";
            case "text/css": return ".css";
            case "application/json": return ".json";
            case "application/x-rar-compressed": return ".rar";
            case "application/x-zip-compressed": return ".zip";
            case "application/msword": return ".doc";
            case "application/vnd.openxmlformats-officedocument.wordprocessingml.document": return ".docx";
            case "application/vnd.ms-word.document.12": return ".docx";
            case "application/vnd.ms-excel": return ".xls";
            case "application/vnd.ms-powerpoint": return ".ppt";
            case "application/pdf": return ".pdf";
            case "audio/mpeg": return ".mp3";
            case "audio/wav": return ".wav";
            case "video/mpeg": return ".mpg";
            case "application/vnd.rn-realmedia": return ".rmvb";
        }
        return "";
    }
    public static readonly string DefaultContentType = "application/octet-stream";
    /// <summary>
    /// Lowercases the extension and strips one leading dot, so ".PDF" and "pdf" both give
    /// application/pdf. Null, empty, "." and unlisted extensions give DefaultContentType. The two
    /// tables are not exact inverses: "xlsx" maps to application/vnd.ms-excel, which GetExtension
    /// turns into ".xls".
    /// </summary>
    public static string GetContentType(string extension)
    {
        if (!string.IsNullOrEmpty(extension))
        {
            var ext = extension.ToLower();
            if (ext[0] == '.')
                ext = ext[1..];
            switch (ext)
            {
                case "txt": return "text/plain";
                case "md": return "text/markdown";
                case "htm":
                case "mht":
                case "html": return "text/html";
                case "xml": return "text/xml";
                case "js": return "text/javascript";
                case "css": return "text/css";
                case "rar": return "application/x-rar-compressed";
                case "zip": return "application/x-zip-compressed";
                case "jpeg":
                case "jpg": return "image/jpeg";
                case "png": return "image/png";
                case "doc": return "application/msword";
                case "docx": return "application/vnd.ms-word.document.12";
                case "bmp": return "image/bmp";
                case "gif": return "image/gif";
                case "xls":
                case "xlsx": return "application/vnd.ms-excel";
                case "ppt":
                case "pps":
                case "pptx": return "application/vnd.ms-powerpoint";
                case "pdf": return "application/pdf";
                case "mp3": return "audio/mpeg";
                case "wav": return "audio/wav";
                case "avi": return "application/force-download";
                case "mpg":
                case "mpeg": return "video/mpeg";
                case "rmvb": return "application/vnd.rn-realmedia";
            }
        }
        return DefaultContentType;
    }
}
