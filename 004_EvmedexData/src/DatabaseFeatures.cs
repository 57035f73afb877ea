using System;

namespace Evmedex.Data;

/// <summary>
/// SQLの各データベースが標準のSQLにない拡張機能を実装する時に使われます
/// </summary>
[Flags]
public enum DatabaseFeatures
{
    /// <summary>
    /// Members are bit flags that combine. For example, Bulkcopy | Merge is 3. Test for a member
    /// with a mask, since a provider may report several.
    /// </summary>
    None = 0,

    /// <summary>
    /// 表の上に複数行をコマンド1回で挿入する「バルクコピー」機能を実装している
    /// </summary>
    Bulkcopy = 1 << 0,

    /// <summary>
    /// 表の上に複数行をコマンド1回で挿入または更新する「MERGE」機能を実装している
    /// </summary>
    Merge = 1 << 1,

    /// <summary>
    /// XMLを直接読み込む
    /// </summary>
    Xml = 1 << 3,

    /// <summary>
    /// JSONを直接読み込む
    /// </summary>
    Json = 1 << 4,

    /// <summary>
    /// 配列を直接読み込む
    /// </summary>
    Array = 1 << 5,

    /// <summary>
    /// バックアップ/リストア機能を実装している
    /// </summary>
    Backup = 1 << 6,

    /// <summary>
    /// データベースを完全に削除する機能を実装している
    /// </summary>
    Purge = 1 << 7,
}
