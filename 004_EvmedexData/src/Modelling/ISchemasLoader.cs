namespace Evmedex.Data.Modelling;

/// <summary>
/// スキーマ情報とテーブル情報を読み込みます。 通常のユーザには使われません。これはIModellerの実装クラスのための拡張ポイントです。
/// </summary>
public interface ISchemasLoader
{
    /// <summary>
    /// The overloads without names span the whole database; those taking schemaName or tableName
    /// narrow the result to one object. Every call reads through the session passed in rather than
    /// a stored one, so one loader can serve several sessions.
    /// </summary>
    DatabaseInfo LoadDatabaseInfo(ISQLSession session);

    /// <summary>
    /// スキーマの一覧情報を取得する
    /// </summary>
    IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session);

    /// <summary>
    /// スキーマの情報を取得する
    /// </summary>
    SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName);

    /// <summary>
    /// テーブル情報一覧を取得する
    /// </summary>
    IEnumerable<TableInfo> LoadTableInfos(ISQLSession session);

    /// <summary>
    /// テーブル情報一覧を取得する
    /// </summary>
    IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName);

    /// <summary>
    /// テーブル情報を取得する
    /// </summary>
    TableInfo LoadTableInfo(ISQLSession session, string schemaName, string tableName);

    /// <summary>
    /// ビュー情報一覧を取得する
    /// </summary>
    IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session);

    /// <summary>
    /// ビュー情報一覧を取得する
    /// </summary>
    IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName);

    /// <summary>
    /// ビュー情報を取得する
    /// </summary>
    ViewInfo LoadViewInfo(ISQLSession session, string schemaName, string viewName);

    /// <summary>
    /// テーブル列情報一覧を取得する
    /// </summary>
    IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session);

    /// <summary>
    /// テーブル列情報一覧を取得する
    /// </summary>
    IEnumerable<TableColumnInfo> LoadTableColumnInfos(
        ISQLSession session,
        string schemaName,
        string tableName
    );

    /// <summary>
    /// ビュー列情報一覧を取得する
    /// </summary>
    IEnumerable<TableColumnInfo> LoadViewColumnInfos(
        ISQLSession session,
        string schemaName,
        string viewName
    );

    /// <summary>
    /// 主キー制約情報一覧を取得する
    /// </summary>
    IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session);

    /// <summary>
    /// 主キー制約情報を取得する
    /// </summary>
    TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName);

    /// <summary>
    /// 外部キー制約情報一覧を取得する
    /// </summary>
    IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session);

    /// <summary>
    /// 外部キー制約情報一覧を取得する
    /// </summary>
    IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(
        ISQLSession session,
        string schemaName,
        string tableName
    );
}
