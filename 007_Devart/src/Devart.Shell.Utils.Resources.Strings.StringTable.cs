internal static partial class Strings
{
	/// <summary>
	/// Open-addressing hash table from int keys to strings with linear probing. The bucket count is
	/// always a power of two, so hashCode &amp; (size - 1) picks the start slot, and a null Value
	/// marks an empty slot.
	/// </summary>
	internal sealed class StringTable
	{
		private BucketEntry[] buckets;

		private int count;

		public StringTable()
		{
			buckets = new BucketEntry[16];
		}

		/// <summary>
		/// Rounds twice arraySize up to a power of two, with 16 as the minimum: an arraySize of 10
		/// gives 20, so size goes from 16 to 32. If size overflows to a negative value, it falls
		/// back to 16.
		/// </summary>
		public StringTable(int arraySize)
		{
			int size = 16;
			arraySize <<= 1;
			while (size < arraySize && size > 0)
			{
				size <<= 1;
			}
			if (size < 0)
			{
				size = 16;
			}
			buckets = new BucketEntry[size];
		}

		public int Count()
		{
			return count;
		}

		private void Grow()
		{
			BucketEntry[] oldBuckets = buckets;
			int oldSize = oldBuckets.Length;
			int newSize = oldSize * 2;
			// Doubling past the int range gives a non-positive size, and in that case the table
			// stops growing.
			if (newSize <= 0)
			{
				return;
			}
			BucketEntry[] newBuckets = new BucketEntry[newSize];
			int newCount = 0;
			for (int i = 0; i < oldSize; i++)
			{
				string value = oldBuckets[i].Value;
				if (value == null)
				{
					continue;
				}
				int key = oldBuckets[i].Key;
				int index = key & newSize - 1;
				while (true)
				{
					if (newBuckets[index].Value == null)
					{
						newBuckets[index].Value = value;
						newBuckets[index].Key = key;
						newCount++;
						break;
					}
					index++;
					if (index >= newSize)
					{
						index = 0;
					}
				}
			}
			buckets = newBuckets;
			count = newCount;
		}

		public string Find(int hashCode)
		{
			BucketEntry[] entries = buckets;
			int size = entries.Length;
			int index = hashCode & size - 1;
			string result = null;
			while (true)
			{
				if (entries[index].Key == hashCode)
				{
					result = entries[index].Value;
					break;
				}
				if (entries[index].Value == null)
				{
					break;
				}
				index++;
				if (index >= size)
				{
					index = 0;
				}
			}
			return result;
		}

		public void Insert(int hashCode, string value)
		{
			BucketEntry[] entries = buckets;
			int size = entries.Length;
			int limit = size >> 1;
			int index = hashCode & size - 1;
			while (true)
			{
				int key = entries[index].Key;
				bool isEmpty = entries[index].Value == null;
				if (key == hashCode || isEmpty)
				{
					entries[index].Value = value;
					if (isEmpty)
					{
						entries[index].Key = hashCode;
						count++;
						// Growing once more than half the slots are full keeps an empty slot free,
						// which ends the probe loops in Find and Insert. With 16 slots, the ninth
						// insert grows the table to 32.
						if (count > limit)
						{
							Grow();
						}
					}
					return;
				}
				index++;
				if (index >= size)
				{
					index = 0;
				}
			}
		}

		internal struct BucketEntry
		{
			public int Key;

			public string Value;
		}
	}
}
