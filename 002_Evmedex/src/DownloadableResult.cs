/*
 * Holds a named byte payload with a MIME content type for sending to a client, and moves it
 * between memory and disk. The From factories read a whole file or a byte range, take the content
 * type from the file extension through GetContentType, and can delete the source file after
 * reading. ToFile writes the bytes back out. GetContentType maps a fixed set of extensions and
 * falls back to DefaultContentType for anything else, including null or empty input. The
 * properties are settable, so name, type or content can change after construction.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Evmedex
{
    /// <summary>可供客户端下载的结果</summary>
    public sealed class DownloadableResult
    {
        /// <summary>
        /// 实例化一个 <see cref="DownloadableResult" /> 类对象
        /// </summary>
        /// <param name="fileName">目标文件名称</param>
        /// <param name="contentType">网络文件类型</param>
        /// <param name="content">文件内容</param>
        public DownloadableResult(string fileName, string contentType, byte[] content)
        {
            // Values are stored as given with no checks. ToFile later reads Content.Length, so a
            // null Content fails there rather than here.
            FileName = fileName;
            ContentType = contentType;
            Content = content;
        }

        /// <summary>目标文件名称</summary>
        public string FileName { get; set; }
        /// <summary>网络文件类型</summary>
        public string ContentType { get; set; }
        /// <summary>文件内容</summary>
        public byte[] Content { get; set; }

        /// <summary>指将当前的下载结果输出为本地文件。</summary>
        /// <param name="path">目标目录</param>
        /// <returns>返回实际生成的目标文件完整路径。</returns>
        public string ToFile(string path = null)
        {
            // With no directory, FileName is used as is, so a bare name resolves against the
            // process's current directory.
            string fileName = FileName;
            if (!string.IsNullOrEmpty(path))
            {
                // Path.Combine returns FileName alone when FileName is itself rooted, ignoring the
                // given directory.
                fileName = Path.Combine(path, fileName);
            }

            // File.Create overwrites any existing file at that location, truncating it first.
            using (var stream = File.Create(fileName))
            {
                stream.Write(Content, 0, Content.Length);
            }
            // Returns the path actually written, which is relative when neither part was rooted.
            return fileName;
        }

        /// <summary>
        ///  根据文件名及数据内容，创建一个 <see cref="DownloadableResult" /> 类对象。
        /// </summary>
        /// <param name="content">文件内容。</param>
        /// <param name="fileName">文件名。</param>
        /// <param name="ext">文件扩展名。</param>
        /// <returns>创建后的 <see cref="DownloadableResult"/> 类对象。</returns>
        public static DownloadableResult FromContent(byte[] content, string fileName, string ext = null)
        {
            // An explicit ext wins over the name's own extension. Path.GetExtension keeps the
            // leading dot ("report.pdf" gives ".pdf"), and GetContentType strips that dot.
            string contentType = GetContentType(ext ?? Path.GetExtension(fileName));
            return new DownloadableResult(fileName, contentType, content);
        }


        /// <summary>
        ///  根据文件路径，创建一个 <see cref="DownloadableResult" /> 类对象。
        /// </summary>
        /// <param name="path">文件绝对路径。</param>
        /// <param name="delete">创建后是否删除源文件。</param>
        /// <returns>创建后的 <see cref="DownloadableResult" /> 类对象。</returns>
        public static DownloadableResult FromFile(string path, bool delete = false)
        {
            // Only the last path segment becomes the download name: "a/b/c.txt" gives "c.txt".
            string fileName = Path.GetFileName(path);
            byte[] content;

            // The whole file is loaded into memory. The stream is closed when the using block
            // ends, before any delete, so File.Delete does not run against this open handle.
            using (FileStream file = File.OpenRead(path))
            {
                int length = (int)file.Length;
                byte[] buffer = new byte[length];

                file.Read(buffer, 0, length);
                content = buffer;
            }

            string contentType = GetContentType(Path.GetExtension(path));

            // Deletion comes only after the bytes are in memory, so the returned result no longer
            // depends on the file.
            if (delete) File.Delete(path);
            return new DownloadableResult(fileName, contentType, content);
        }
        /// <summary>
        ///  根据文件路径，异步创建一个 <see cref="DownloadableResult" /> 类对象。
        /// </summary>
        /// <param name="path">文件绝对路径。</param>
        /// <param name="delete">创建后是否删除源文件。</param>
        /// <returns>
        /// 代表异步操作的任务，创建后的 <see cref="DownloadableResult" /> 类对象。
        /// </returns>
        public static async Task<DownloadableResult> FromFileAsync(string path, bool delete = false)
        {
            // Same flow as FromFile, but the read is awaited. Opening and deleting stay
            // synchronous.
            string fileName = Path.GetFileName(path);
            byte[] content;

            using (FileStream file = File.OpenRead(path))
            {
                int length = (int)file.Length;
                byte[] buffer = new byte[length];

                await file.ReadAsync(buffer, 0, length);
                content = buffer;
            }

            string contentType = GetContentType(Path.GetExtension(path));

            if (delete) File.Delete(path);
            return new DownloadableResult(fileName, contentType, content);
        }
        /// <summary>
        ///  根据文件路径，创建一个 <see cref="DownloadableResult" /> 类对象。
        /// </summary>
        /// <param name="path">文件绝对路径。</param>
        /// <param name="position">起始位置。</param>
        /// <param name="length">读取长度。</param>
        /// <returns>创建后的 <see cref="DownloadableResult" /> 类对象。</returns>
        public static DownloadableResult FromFilePart(string path, int position, int length)
        {
            // Reads length bytes starting at byte position, with no delete option. The buffer is
            // always length long, so bytes the read does not fill, such as those past the end of
            // the file, stay zero.
            string fileName = Path.GetFileName(path);
            byte[] content;

            using (FileStream file = File.OpenRead(path))
            {
                byte[] buffer = new byte[length];

                // Seeking from SeekOrigin.Begin makes position an absolute byte offset from the
                // file start.
                file.Seek(position, SeekOrigin.Begin);
                file.Read(buffer, 0, length);
                content = buffer;
            }

            string contentType = GetContentType(Path.GetExtension(path));

            return new DownloadableResult(fileName, contentType, content);
        }
        /// <summary>
        ///  根据文件路径，异步创建一个 <see cref="DownloadableResult" /> 类对象。
        /// </summary>
        /// <param name="path">文件绝对路径。</param>
        /// <param name="position">起始位置。</param>
        /// <param name="length">读取长度。</param>
        /// <returns>
        /// 代表异步操作的任务，创建后的 <see cref="DownloadableResult" /> 类对象。
        /// </returns>
        public static async Task<DownloadableResult> FromFilePartAsync(string path, int position, int length)
        {
            // Async form of FromFilePart. The seek stays synchronous and only the read is awaited.
            string fileName = Path.GetFileName(path);
            byte[] content;

            using (FileStream file = File.OpenRead(path))
            {
                byte[] buffer = new byte[length];

                file.Seek(position, SeekOrigin.Begin);
                await file.ReadAsync(buffer, 0, length);
                content = buffer;
            }

            string contentType = GetContentType(Path.GetExtension(path));

            return new DownloadableResult(fileName, contentType, content);
        }

        /// <summary>默认内容类型。</summary>
        public static readonly string DefaultContentType = "application/octet-stream";

        /// <summary>根据扩展名，获取内容类型。</summary>
        /// <param name="extension">文件扩展名，如果为空，则直接返回默认值 <see cref="DefaultContentType" />。</param>
        /// <returns>对应的类型类型。</returns>
        public static string GetContentType(string extension)
        {
            // Null or empty input skips the switch and returns DefaultContentType.
            if (!string.IsNullOrEmpty(extension))
            {
                // ToLower makes matching case-insensitive, and one leading dot is removed, so
                // ".PDF", "pdf" and ".pdf" all give application/pdf.
                string ext = extension.ToLower();
                if (ext[0] == '.') ext = ext.Substring(1);
                switch (ext)
                {
                    case "txt":
                        return "text/plain";
                    case "htm":
                    case "html":
                    case "mht":
                        return "text/html";
                    case "xml":
                        return "text/xml";
                    case "js":
                        return "text/javascript";
                    case "css":
                        return "text/css";
                    case "rar":
                        return "application/x-rar-compressed";
                    case "zip":
                        return "application/x-zip-compressed";
                    case "jpg":
                    case "jpeg":
                        return "image/jpeg";
                    case "png":
                        return "image/png";
                    case "doc":
                        return "application/msword";
                    case "docx":
                        return "application/vnd.ms-word.document.12";
                    case "bmp":
                        return "image/bmp";
                    case "gif":
                        return "image/gif";
                    case "xls":
                    case "xlsx":
                        return "application/vnd.ms-excel";
                    case "pptx":
                    case "ppt":
                    case "pps":
                        return "application/vnd.ms-powerpoint";
                    case "pdf":
                        return "application/pdf";
                    case "mp3":
                        return "audio/mpeg";
                    case "wav":
                        return "audio/wav";
                    case "avi":
                        return "application/force-download";
                    case "mpg":
                    case "mpeg":
                        return "video/mpeg";
                    case "rmvb":
                        return "application/vnd.rn-realmedia";
                }
            }
            // Unlisted extensions such as "exe" end here, as does a lone "." that becomes empty
            // after the dot is stripped.
            return DefaultContentType;
        }
    }
}
