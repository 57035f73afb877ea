using System.Collections.Generic;

namespace Evmedex.Data;

/// <summary>
/// HTMLの要素と属性を読み取る機能を持ちます
/// </summary>
public interface IHTMLNode
{
    /// <summary>
    /// The reader that produced this node.
    /// </summary>
    IHTMLReader Reader { get; }

    /// <summary>
    /// 要素名を取得する。<br /> タグではないなら#textを返します。
    /// </summary>
    string Name { get; }

    /// <summary>
    /// HTMLのタグの間にある文字列。<br />idが「root」で、データが「&lt;a before/&gt;abc&lt;a after/&gt;」の場合、 innerTextは「&lt;a before/&gt;abc&lt;a after/&gt;」です。
    /// </summary>
    string InnerHtml { get; }

    /// <summary>
    /// 下位の要素があるかどうかを取得します
    /// </summary>
    bool HasChildren { get; }

    /// <summary>
    /// Nameが#textの時にtrueを返します。
    /// </summary>
    bool IsText { get; }

    /// <summary>
    /// この要素と同じレベルで左に隣接するノードを取得します
    /// </summary>
    IHTMLNode? Previous { get; }

    /// <summary>
    /// この要素と同じレベルで右に隣接するノードを取得します
    /// </summary>
    IHTMLNode? Next { get; }

    /// <summary>
    /// どのHTML要素でも、名前と値を組み合わせて1つの情報を持つ場合があります<br /> このコレクションは属性名と対応する属性値のペアを格納します<br /> もし、属性が定義されていない場合は空のコレクションを返します
    /// </summary>
    IDictionary<string, string> Attributes { get; }

    /// <summary>
    /// この要素の属性で、CSSスタイルで記述されたものをまとめて返します<br /> styleは定義されていないか値が破綻している場合、空のコレクションを返します
    /// </summary>
    /// <returns>CSSスタイルの設定値一覧</returns>
    IDictionary<string, string> Styles { get; }

    /// <summary>
    /// この要素の属性で、CSSスタイルで記述されたものをまとめて返します<br /> styleは定義されていないか値が破綻している場合、空のコレクションを返します
    /// </summary>
    /// <returns>CSSスタイルの設定値一覧</returns>
    IDictionary<string, string> InheritedStyles { get; }

    /// <summary>
    /// 下位の要素を取得する
    /// </summary>
    IEnumerable<IHTMLNode> Children { get; }

    /// <summary>
    /// 上位の要素を取得する
    /// </summary>
    IHTMLNode? Parent { get; }

    /// <summary>
    /// 問い合わせのフィルタに掛かるHTML文書の要素を取得した時に反応するメソッドを設定し、 問い合わせの結果返されるHTML文書の要素の数を取得します
    /// </summary>
    /// <param name="query">問い合わせのフィルタ</param>
    /// <param name="onTag">問い合わせのフィルタに掛かるHTML文書の要素を探し出した時に実行するメソッド</param>
    /// <returns>HTML文書の要素の数</returns>
    int Query(string query, System.Action<IHTMLNode> onTag);

    /// <summary>
    /// 問い合わせのフィルタに掛かるHTML文書の要素を取得した時に反応するメソッドを設定し、 問い合わせの結果返されるHTML文書の要素のlistを取得します
    /// </summary>
    /// <param name="query">問い合わせのフィルタ</param>
    /// <param name="onTag">問い合わせのフィルタに掛かるHTML文書の要素を探し出した時に実行するメソッド</param>
    /// <returns>HTML文書の要素のlist</returns>
    /// <typeparam name="T">HTML文書の要素のlistの項目の型</typeparam>
    IReadOnlyCollection<T> Query<T>(string query, System.Func<IHTMLNode, T> onTag);
}
