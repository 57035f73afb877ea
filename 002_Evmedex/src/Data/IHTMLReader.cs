/*
 * Forward-only reading of HTML nodes: each Read call advances the reader, and Current exposes the
 * node reached. Each node links back to its reader and to its parent, sibling and child nodes, and
 * carries attributes, own styles and inherited styles. Query runs a query string and passes each
 * matching node to a callback, either as an action or as a projection into a read-only collection.
 */
using System.Text;

namespace Evmedex.Data;

public interface IHTMLReader : IDisposable
{
    Encoding Encoding { get; }
    string BaseURL { get; }
    /// <summary>
    /// Read returns a bool; Current is the node the latest Read moved to.
    /// </summary>
    bool Read();
    IHTMLNode Current { get; }
}

public interface IHTMLNode
{
    IHTMLReader Reader { get; }
    string Name { get; }
    string InnerHtml { get; }
    bool HasChildren { get; }
    bool IsText { get; }
    IHTMLNode? Previous { get; }
    IHTMLNode? Next { get; }
    IDictionary<string, string> Attributes { get; }
    IDictionary<string, string> Styles { get; }
    IDictionary<string, string> InheritedStyles { get; }
    IEnumerable<IHTMLNode> Children { get; }
    IHTMLNode? Parent { get; }

    int Query(string query, Action<IHTMLNode> onTag);

    IReadOnlyCollection<T> Query<T>(string query, Func<IHTMLNode, T> onTag);
}
