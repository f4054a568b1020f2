/*
 * Sparse integer map with a default of 0 that stores only keys whose value differs from the
 * default. Add and Sub apply src's stored entries key by key and combine the defaults too. Keys
 * present only in this map are left unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using TORVAVIA;

namespace TORVAVIA
{
	public class IntDictionary<T> : IEnumerable<KeyValuePair<T, int>>, IEnumerable
	{
		private int defaultValue;

		/// <summary>
		/// The field initializer's dictionary is replaced by whichever constructor runs.
		/// </summary>
		private Dictionary<T, int> dictionary = new Dictionary<T, int>();

		public IntDictionary()
		{
			this.dictionary = new Dictionary<T, int>();
		}

		public IntDictionary(Dictionary<T, int> source)
		{
			// Copies source as is, so entries equal to 0 stay stored and counted until one of them
			// is written again.
			this.dictionary = new Dictionary<T, int>(source);
		}

		public void Add(IntDictionary<T> src)
		{
			foreach (KeyValuePair<T, int> keyValuePair in src.dictionary)
			{
				// With this {a:2} and src {a:3, b:-1}, the result is {a:5, b:-1}.
				this[keyValuePair.Key] += keyValuePair.Value;
			}
			this.defaultValue += src.defaultValue;
		}

		public void Sub(IntDictionary<T> src)
		{
			foreach (KeyValuePair<T, int> keyValuePair in src.dictionary)
			{
				this[keyValuePair.Key] -= keyValuePair.Value;
			}
			this.defaultValue -= src.defaultValue;
		}

		public int this[T key]
		{
			get
			{
				int result;
				if (this.dictionary.TryGetValue(key, out result))
				{
					return result;
				}
				return this.defaultValue;
			}
			set
			{
				// Writing the default removes the key. For example, a:2 minus 2 leaves 0, so a is
				// dropped.
				if (value == this.defaultValue)
				{
					this.dictionary.Remove(key);
				}
				else
				{
					this.dictionary[key] = value;
				}
			}
		}

		public void Clear()
		{
			this.dictionary.Clear();
			this.defaultValue = 0;
		}

		public Dictionary<T, int>.KeyCollection Keys
		{
			get
			{
				return this.dictionary.Keys;
			}
		}

		public int Count
		{
			get
			{
				return this.dictionary.Count;
			}
		}

		public IEnumerator<KeyValuePair<T, int>> GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}
	}
}
