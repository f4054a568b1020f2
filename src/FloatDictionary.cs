/*
 * Sparse float map: absent keys read as defaultValue, which starts at 1. Only keys whose value
 * differs from it are stored, so Count, Keys and enumeration cover those entries alone. Mul
 * multiplies each entry in src into this map and multiplies the defaults together.
 */
using System.Collections;
using System.Collections.Generic;
using TORVAVIA;

namespace TORVAVIA
{
	public class FloatDictionary<T> : IEnumerable<KeyValuePair<T, float>>, IEnumerable
	{
		private Dictionary<T, float> dictionary = new Dictionary<T, float>();

		private float defaultValue = 1f;

		public void Mul(FloatDictionary<T> src)
		{
			foreach (KeyValuePair<T, float> keyValuePair in src.dictionary)
			{
				this[keyValuePair.Key] *= keyValuePair.Value;
			}
			this.defaultValue *= src.defaultValue;
		}

		public float this[T key]
		{
			get
			{
				float result;
				if (this.dictionary.TryGetValue(key, out result))
				{
					return result;
				}
				return this.defaultValue;
			}
			set
			{
				// Writing the current default removes the key. With default 1, setting a key to 1
				// drops it and Count falls by one.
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
			// Clear resets the default to 1 as well as emptying the stored entries.
			this.defaultValue = 1f;
		}

		public Dictionary<T, float>.KeyCollection Keys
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

		public IEnumerator<KeyValuePair<T, float>> GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.dictionary.GetEnumerator();
		}
	}
}
