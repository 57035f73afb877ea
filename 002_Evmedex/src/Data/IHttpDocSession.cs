/*
 * Plugs an HTTP document session into the generic session, builder and provider triple. The
 * session creates typed loaders for JSON, HTML, XML and file responses from a path. The builder
 * accepts a DocSchema, and the provider exposes an IConnectionStringBuilder. LoadMethod names
 * push, HTTP GET and HTTP POST.
 */
namespace Evmedex.Data;

public interface IHttpDocSession : IDocSession<IHttpDocSession, IHttpDocSessionBuilder, IHttpDocSessionBuilderProvider>
{
    /// <summary>
    /// Each factory fixes the response type of its loader, which in turn fixes what the reading
    /// callback receives.
    /// </summary>
    IHttpLoader<IJsonResponse> NewJsonLoader(string path);
    IHttpLoader<IHTMLResponse> NewHTMLLoader(string path);
    IHttpLoader<IXMLResponse> NewXMLLoader(string path);
    IHttpLoader<IFileResponse> NewFileLoader(string path);
}

public interface IHttpDocSessionBuilder : IDocSessionBuilder<IHttpDocSession, IHttpDocSessionBuilder, IHttpDocSessionBuilderProvider>
{
    void SetSchema(DocSchema schema);
}

public interface IHttpDocSessionBuilderProvider : IDocSessionBuilderProvider<IHttpDocSession, IHttpDocSessionBuilder, IHttpDocSessionBuilderProvider>
{
    IConnectionStringBuilder ConnectionStringBuilder { get; }
}

public enum LoadMethod
{
    Push,
    HttpGet,
    HttpPost,
}
