internal partial class WeakList<TItem>
{
	private partial class WeakListEnumerator
	{
		// The list walked and the position in it (-1 before the first MoveNext).
		private WeakList<TItem> _list;
		private int _index;
	}
}
