using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс с расширениями, для рандомного выбора элментов массива и списка
/// </summary>
public static class RandomElementExtension
{
	/// <summary>
	/// Возвращает случайный элемент из списка
	/// </summary>
	/// <param name="list">Список, из которого нужно вернуть случайный элемент</param>
	/// <typeparam name="T"></typeparam>
	/// <returns>Возвращает случайный элемент из массива</returns>
	public static T RandomElement<T>(this List<T> list)
	{
		// Unity's integer Random.Range excludes the upper bound, so indices run 0..Count-1; an
		// empty list makes this index 0 and throw.
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Возвращает случайный элемент из массива
	/// </summary>
	/// <param name="array">Массив, из которого нужно вернуть случайный элемент</param>
	/// <typeparam name="T"></typeparam>
	/// <returns>Возвращает случайный элемент из массива</returns>
	public static T RandomElement<T>(this T[] array)
	{
		// Same exclusive upper bound as the list overload; an empty array throws
		// IndexOutOfRangeException here.
		return array[Random.Range(0, array.Length)];
	}
}
