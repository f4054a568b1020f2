/*
 * Static helpers that sort paired key and value arrays together, and that pick the element whose
 * projected value is largest or smallest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TORVAVIA;

namespace TORVAVIA
{
	public static class ArrayUtil
	{
		public static void SortKeyValue<K, V>(K[] keys, V[] values)
		{
			// Keys must be unique, because SortedDictionary.Add throws on a duplicate, and values
			// needs at least as many entries as keys.
			SortedDictionary<K, V> sortedDictionary = new SortedDictionary<K, V>();
			for (int i = 0; i < keys.Length; i++)
			{
				sortedDictionary.Add(keys[i], values[i]);
			}
			K[] sortedKeys = sortedDictionary.Keys.ToArray<K>();
			for (int j = 0; j < keys.Length; j++)
			{
				keys[j] = sortedKeys[j];
				values[j] = sortedDictionary[sortedKeys[j]];
			}
		}

		public static T MaxBy<T, E>(IEnumerable<T> list, Func<T, E> func) where E : IComparable
		{
			T result = default(T);
			E other = default(E);
			bool isFirst = true;
			foreach (T t in list)
			{
				E e = func(t);
				// The first element seeds the result. Because the comparison is strict, ties keep
				// the earliest element, and an empty sequence returns default(T).
				if (isFirst)
				{
					isFirst = false;
					other = e;
					result = t;
				}
				else if (other.CompareTo(e) < 0)
				{
					other = e;
					result = t;
				}
			}
			return result;
		}

		public static T MinBy<T, E>(IEnumerable<T> list, Func<T, E> func) where E : IComparable
		{
			T result = default(T);
			E other = default(E);
			bool isFirst = true;
			foreach (T t in list)
			{
				E e = func(t);
				if (isFirst)
				{
					isFirst = false;
					other = e;
					result = t;
				}
				else if (other.CompareTo(e) > 0)
				{
					other = e;
					result = t;
				}
			}
			return result;
		}
	}
}
