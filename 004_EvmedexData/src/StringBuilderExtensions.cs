/*
 * Starts a new line for the tree printout: nested levels always break and add one tab per level,
 * while level 0 breaks only after existing text, so the top line starts flush.
 */
using System.Text;

namespace Evmedex.Data;

internal static class StringBuilderExtensions
{
	/// <summary>
	/// 添加一个换行
	/// </summary>
	/// <param name="builder">树打印文本构造器</param>
	/// <param name="tabs">文本缩进层级</param>
	internal static StringBuilder NewLine(this StringBuilder builder, int tabs)
	{
		if (tabs > 0)
		{
			builder.AppendLine();
			builder.Append(new string('\t', tabs));
		}
		else if (builder.Length > 0)
		{
			builder.AppendLine();
		}
		return builder;
	}
}
