/*
 * Creates a loader for a path in one of four response formats: JSON, HTML, XML or file. The
 * session itself is disposable.
 */
using System;

namespace Evmedex.Data;

public interface IHttpDocSession : IDocSession<
    IHttpDocSession,
    IHttpDocSessionBuilder,
    IHttpDocSessionBuilderProvider
>, IDisposable
{
    IHttpLoader<IJsonResponse> NewJsonLoader(string path);
    IHttpLoader<IHTMLResponse> NewHTMLLoader(string path);
    IHttpLoader<IXMLResponse> NewXMLLoader(string path);
    IHttpLoader<IFileResponse> NewFileLoader(string path);
}
