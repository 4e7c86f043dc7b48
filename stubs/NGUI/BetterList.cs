// Stand-in for NGUI's BetterList<T> (an asset-store package, not served by NuGet): the members this game calls.
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size;

	public int Count => size;

	public T this[int i]
	{
		get => buffer[i];
		set => buffer[i] = value;
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
			Array.Resize(ref buffer, Math.Max(size * 2, 32));
		buffer[size++] = item;
	}

	public void Clear() => size = 0;

	public void Release()
	{
		size = 0;
		buffer = null;
	}

	public void RemoveAt(int index)
	{
		if (buffer == null || index < 0 || index >= size)
			return;
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default;
	}

	public bool Remove(T item)
	{
		int i = buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size);
		RemoveAt(i);
		return i >= 0;
	}

	public bool Contains(T item) => buffer != null && Array.IndexOf(buffer, item, 0, size) >= 0;

	public T[] ToArray()
	{
		// Returns a fresh copy and leaves buffer alone, while NGUI trims buffer to size and
		// returns that array.
		var a = new T[size];
		if (size > 0)
			Array.Copy(buffer, a, size);
		return a;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; i++)
			yield return buffer[i];
	}

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
