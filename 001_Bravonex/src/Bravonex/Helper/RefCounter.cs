namespace Bravonex.Helper
{
	/// <summary>
	/// Holds one RefItem and owns a count on it: setting Item releases the old item (OnFree when its
	/// count reaches 0) and counts the new one. A weak holder keeps the reference without a count.
	/// </summary>
	public class RefCounter<T> where T : class, RefItem
	{
		T item;
		bool weak;

		public T Item
		{
			get { return item; }
			set
			{
				if (item == value && !weak) return;
				if (value != null) ++value.RefCount;
				Release();
				item = value;
				weak = false;
			}
		}

		/// <summary>
		/// Gives up the count but keeps the reference, for an owner that has handed the item on.
		/// </summary>
		public void SetToBeWeak()
		{
			if (weak) return;
			Release();
			weak = true;
		}

		void Release()
		{
			if (item != null && !weak && --item.RefCount <= 0)
			{
				item.OnFree();
			}
		}
	}
}
