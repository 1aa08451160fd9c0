/*
 * Adds an item to a list only if Contains finds no equal item already in it.
 */
using System.Collections.Generic;

public static class AddUniqExtension
{
  public static void AddUniq<T>(this List<T> l, T obj)
  {
      if (l.Contains(obj))
          return;
      l.Add(obj);
  }
}
