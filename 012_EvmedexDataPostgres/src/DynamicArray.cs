// Written for the build: the growing buffer that PostgreSQLSession.ReadAsync<T> collects rows into.
namespace Evmedex.Data.Postgres;

/// <summary>
/// An array that grows as items are set. An index is stored at index - offset; when it falls
/// beyond the buffer, the buffer grows by at least step items (doubling when that is more).
/// </summary>
internal sealed class DynamicArray<T>(int offset, int step)
{
	private T[] _Items = [];

	public void Set(int index, T value)
	{
		var position = index - offset;
		if (position >= _Items.Length)
			Array.Resize(ref _Items, Math.Max(position + step, _Items.Length * 2));
		_Items[position] = value;
	}

	/// <summary>
	/// The first count items, as a read-only view over the buffer.
	/// </summary>
	public IReadOnlyCollection<T> CreateReadOnlyCollection(int count) => new ArraySegment<T>(_Items, 0, count);
}
