namespace Evmedex.Data.Modelling;

/// <summary>
/// 表或视图定义。
/// </summary>
public abstract class TableOrViewDefinition
{
	/// <summary>
	/// 用于初始化 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 类的实例。
	/// </summary>
	/// <param name="schema">所属的架构。</param>
	/// <param name="id">标识。</param>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="comment">注释。</param>
	protected TableOrViewDefinition(SchemaDefinition schema, string id, string name, string? symbol, string? comment)
	{
		Schema = schema;
		Id = id;
		Name = name;
		// When no symbol is given, it is derived from the physical name by the PascalCase naming
		// policy.
		Symbol = symbol ?? NamingPolicy.PascalCase.Rename(name);
		Comment = comment;
		Columns = new(this);
		// Property names are compared ignoring case.
		Properties = new(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// 获取所属的架构定义。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="SchemaDefinition"/>，标识当前表或视图所属的架构。</value>
	public SchemaDefinition Schema { get; }

	/// <summary>
	/// 获取标识。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="string"/>，标识当前表或视图的标识。</value>
	public string Id { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="string"/>，标识当前表或视图的名称，是物理表或视图的实际名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取符号。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="string"/>。</para>
	/// <para>标识当前表或视图的逻辑名称，用于生成代码。生成的默认值为 <see cref="Name"/> 的帕斯卡格式。</para>
	/// </value>
	public string Symbol { get; }

	/// <summary>
	/// 获取注释。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="string"/>。</para>
	/// <para>标识当前表或视图的注释。</para>
	/// </value>
	public string? Comment { get; internal set; }

	/// <summary>
	/// 获取列集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="ColumnDefinitionCollection"/>，标识当前表或视图中包含的列的集合。</value>
	public ColumnDefinitionCollection Columns { get; }

	/// <summary>
	/// 获取属性列表。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableOrViewDefinition"/> 中的实例 <see cref="System.Collections.Specialized.NameValueCollection"/>，当前表或视图的属性集合。该集合不区分名称的大小写。</value>
	public System.Collections.Specialized.NameValueCollection Properties { get; }
}
