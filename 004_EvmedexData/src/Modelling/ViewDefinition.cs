namespace Evmedex.Data.Modelling;

/// <summary>
/// 视图定义。
/// </summary>
public sealed class ViewDefinition : VirtualTableDefinition
{
	/// <summary>
	/// 初始化 <see cref="Evmedex.Data.Modelling.ViewDefinition"/> 类的一个新实例。
	/// </summary>
	/// <inheritdoc/>
	/// <param name="script">源脚本。</param>
	/// <param name="isMaterialized">是否是具象化视图。</param>
	public ViewDefinition(SchemaDefinition schema, string id, string name, string symbol, string script, bool isMaterialized, string? comment)
		: base(schema, id, name, symbol, comment)
	{
		// The script is stored exactly as given, with no parsing or validation here.
		Script = script;
		IsMaterialized = isMaterialized;
	}

	/// <summary>
	/// 视图的所用脚本。
	/// </summary>
	/// <value>位于架构 <see cref="ViewDefinition"/> 中的实例 <see cref="string"/>，当前视图所使用的脚本。部分数据库系统中的视图只能由特定的脚本定义。</value>
	public string Script { get; }

	/// <summary>
	/// 获取一个 <see cref="bool"/> 值，标识视图是否是具象化视图。
	/// </summary>
	/// <value>当是具象化视图时，则为 <see cref="bool"/>.<see cref="bool.True"/>，否则为 <see cref="bool"/>.<see cref="bool.False"/>。</value>
	public bool IsMaterialized { get; }
}
