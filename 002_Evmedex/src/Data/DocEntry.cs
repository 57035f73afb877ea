/*
 * Describes a documented API as linked objects. A schema holds interfaces, and each interface
 * gives its path, call method, argument entry and result entry. Each entry lists properties, which
 * carry field type builders. A derived entry also keeps the entry it inherits from and an untyped
 * modality value.
 */
namespace Evmedex.Data;
public class DocEntryProperty {
	/// <summary>
	/// Owner points back to the containing entry. The properties array can be handed to DocEntry
	/// first and filled afterwards, because DocEntry stores that array itself rather than a copy.
	/// </summary>
	public DocEntryProperty(DocEntry owner, string name, string comment, IFieldInfoBuilder type, bool isIdentity = false) {
		Owner = owner;
		Name = name;
		Comment = comment;
		Type = type;
		IsIdentity = isIdentity;
	}

	public DocEntry Owner { get; }
	public string Name { get; }
	public string Comment { get; }
	public IFieldInfoBuilder Type { get; }
	public bool IsIdentity { get; }
}
public class DocEntry {
	public DocEntry(string name, string comment, DocEntryProperty[] properties) {
		Name = name;
		Comment = comment;
		Properties = properties;
	}

	public string Name { get; }
	public string Comment { get; }
	public DocEntryProperty[] Properties { get; }

	/// <summary>
	/// One shared placeholder with a zero-length property array, for places that need a DocEntry
	/// when none applies. Its Name is the literal text "null", not a null reference.
	/// </summary>
	public static readonly DocEntry Empty = new DocEntry("null", "空文档项", []);
}
public sealed class DocDerivedEntry : DocEntry {
	public DocDerivedEntry(DocEntry inherited, object modality, string name, string comment, DocEntryProperty[] properties)
		: base(name, comment, properties) {
		Inherited = inherited;
		Modality = modality;
	}

	public DocEntry Inherited { get; }
	public object Modality { get; }
}
public sealed class DocInterface {
	public DocInterface(string name, string comment, string path, LoadMethod method, DocEntry argument, DocEntry result) {
		Name = name;
		Comment = comment;
		Path = path;
		Method = method;
		Argument = argument;
		Result = result;
	}

	public string Name { get; }
	public string Comment { get; }
	public string Path { get; }
	/// <summary>
	/// 哪种调用方式
	/// </summary>
	public LoadMethod Method { get; }
	/// <summary>
	/// 参入参数
	/// </summary>
	public DocEntry Argument { get; }
	/// <summary>
	/// 出参数
	/// </summary>
	public DocEntry Result { get; }
}
public sealed class DocSchema {
	public DocSchema(string name, string comment, DocInterface[] interfaces) {
		Name = name;
		Comment = comment;
		Interfaces = interfaces;
	}

	public string Name { get; }
	public string Comment { get; }
	public DocInterface[] Interfaces { get; }
}
