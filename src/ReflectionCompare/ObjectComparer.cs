/*
 * Compares two object graphs by reflection and reports every difference rather than stopping at
 * the first. AreEqual dispatches on the runtime type. Dictionaries and lists go to the pairwise
 * enumerators, and enums and strings use Equals. Other objects have their primitive fields checked
 * by ArePrimitiveMembersEqual, and then each remaining field is compared by recursion. All of
 * these share one rootPath dictionary that maps each object being visited to the field, key or
 * index under comparison, so the print callback sees the route to a mismatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace ReflectionCompare
{
		public class ObjectComparer
		{
				//Singletons

				private static ObjectComparer _default;
				/// <summary>
				/// Created on first access with no print callback and no ignored attributes, so it
				/// compares silently.
				/// </summary>
				public static ObjectComparer Default
				{
						get
						{
								if (_default == null)
								{
										_default = new ObjectComparer();
								}
								return _default;
						}
				}

				/// <summary>
				/// Absolute tolerance for float and double fields: 1.0 and 1.0005 count as equal,
				/// while 1.0 and 1.002 do not.
				/// </summary>
				private static readonly float SIGMA = 0.001f;

				private static bool IsSinglesEqual(object val1, object val2)
				{
						float fv1 = Convert.ToSingle(val1);
						float fv2 = Convert.ToSingle(val2);
						return Math.Abs(fv1 - fv2) < SIGMA;
				}

				private static bool IsDoubleEqual(object val1, object val2)
				{
						double dv1 = Convert.ToDouble(val1);
						double dv2 = Convert.ToDouble(val2);
						return Math.Abs(dv1 - dv2) < SIGMA;
				}

				/// <summary>
				/// A value that cannot be converted to int counts as unequal instead of throwing.
				/// </summary>
				private static bool IsIntEqual(object val1, object val2)
				{
						try
						{
								int iv1 = Convert.ToInt32(val1);
								int iv2 = Convert.ToInt32(val2);
								return iv1 == iv2;
						}
						catch (Exception)
						{
								return false;
						}
				}

				/// <summary>
				/// Attribute types that exclude a field from every comparison when defined on it.
				/// </summary>
				List<Type> _ingnorableAttributes;

				/// <summary>
				/// Receives the current path dictionary on each mismatch; since every recursion
				/// level prints on failure, one difference can reach it several times.
				/// </summary>
				Action<Dictionary<object, string>> _printRoot;

				/// <summary>
				/// Primitive types needing tolerant or converting equality; other primitive types
				/// fall back to Equals.
				/// </summary>
				Dictionary<Type, Func<object, object, bool>> _comparators = new Dictionary<Type, Func<object, object, bool>>
		{
						{typeof(float), IsSinglesEqual},
						{typeof(int), IsIntEqual},
						{typeof(double), IsDoubleEqual}
				};

				public ObjectComparer(Action<Dictionary<object, string>> printRoot = null, params Type[] attrsToIgnore)
				{
						_ingnorableAttributes = new List<Type>(attrsToIgnore);
						_printRoot = printRoot;
				}

				private void print(Dictionary<object, string> root)
				{
						if (_printRoot != null)
						{
								_printRoot(root);
						}
				}

				/// <summary>
				/// Метод, сравнивающий объекты
				/// </summary>
				/// <param name="o1"></param>
				/// <param name="o2"></param>
				/// <param name="rootPath"></param>
				/// <returns>
				/// Возвращает true если значение или массив значений равны, в ином случае возвращает false</returns>
				public bool AreEqual(object o1, object o2, Dictionary<object, string> rootPath = null)
				{
						//Если объекты проинициализированы, то новый словарь не создается
						if (rootPath == null)
						{
								// A top-level call starts a fresh path; recursive calls pass the
								// same dictionary down.
								rootPath = new Dictionary<object, string>();
						}

						if (o1 == null && o2 == null)
						{
								return true;
						}

						// When only one side is null, the non-null object becomes the key.
						rootPath[o1 ?? o2] = "this";

						if (o1 == null && o2 != null || (o2 == null && o1 != null))
						{
								// Example: o1 null and o2 equal to 5 labels the entry "this (old:
								// ; new: 5)", since a null argument formats as empty.
								rootPath[o1 ?? o2] = BuildName(o1, o2, "this");
								print(rootPath);
								return false;
						}

						// Both sides are non-null here, and their types must match exactly, so a
						// List<int> compared with an int[] holding the same numbers fails.
						Type t1 = o1.GetType();
						Type t2 = o2.GetType();

						//Сравнение типов
						if (!Equals(t1, t2))
						{
								rootPath[o1] = BuildName(t1, t2, "this");
								print(rootPath);
								return false;
						}

						//Сравнение словарей
						if (o1 is IDictionary)
						{
								// The dictionary test comes before the list test; a mismatching
								// dictionary keeps its path entry so the printed path still shows
								// it.
								bool areDictionariesEqual = AreDictionariesEqual(o1 as IDictionary, o2 as IDictionary, rootPath);
								if (areDictionariesEqual)
								{
										rootPath.Remove(o1);
								}
								return areDictionariesEqual;

						}

						// Enums and strings are compared by value.
						if (t1.IsEnum || t1 == typeof(string))
						{
								if (!o1.Equals(o2))
								{
										rootPath[o1] = BuildName(o1, o2, "this");
										print(rootPath);
										return false;
								}
								rootPath.Remove(o1);
								return true;
						}

						//Сравнение массивов
						if (t1.IsArray || o1 is IList || o1 is Array)
						{
								// Covers arrays and IList implementations; other enumerables that
								// are not dictionaries are walked field by field below.
								bool areCollectionsEqual = AreCollectionsEqual(o1 as IEnumerable, o2 as IEnumerable, rootPath);
								if (areCollectionsEqual)
								{
										rootPath.Remove(o1);
								}
								return areCollectionsEqual;
						}

						// Primitive fields are checked first in one pass; the loop below then
						// handles only non-primitive, non-null fields.
						bool areAllEquals = true;

						//Сравнение примитивных полей объектов
						if (!ArePrimitiveMembersEqual(o1, o2, rootPath))
						{
								print(rootPath);
								areAllEquals = false;
						}

						FieldInfo[] fis = t1.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

						foreach (System.Reflection.FieldInfo fieldInfo in fis)
						{
								if (ShouldIgnore(fieldInfo))
								{
										continue;
								}
								var v1 = fieldInfo.GetValue(o1);
								var v2 = fieldInfo.GetValue(o2);

								// A null v1 is skipped because ArePrimitiveMembersEqual already
								// reported a null against a non-null value for any field type.
								if (v1 == null)
								{
										continue;
								}

								Type fieldType = v1.GetType();
								//Если тип поля объекта примитивный
								if (fieldType.IsPrimitive)
								{
										continue;
						}

						// Cycle guard: a value already on the path is an ancestor still being
						// compared, and recursing into it would not end. Keys use the objects' own
						// Equals, so a value merely equal to one on the path is skipped too.
						if (rootPath.ContainsKey(v1))
						{
							continue;
						}

						//Если тип поля объекта - класс или структура, рекурсивно вызываем AreEqual
						if(fieldType.IsClass || fieldType.IsValueType)
							{
										// The parent's entry names the field so a nested mismatch
										// prints the route down to it.
										rootPath[o1] = fieldInfo.Name;

										//Сравнение строк
										if (fieldType == typeof(string))
										{
												if (!v1.Equals(v2))
												{
														rootPath[o1] = BuildName(v1, v2, fieldInfo.Name);
														print(rootPath);
														areAllEquals = false;
														rootPath[o1] = "this";
												}
										}
										else
										{
												rootPath[o1] = fieldInfo.Name;
												if (!AreEqual(v1, v2, rootPath))
												{
														print(rootPath);
														areAllEquals = false;
												}
												// Restore the parent's label so the next field
												// starts from "this".
												rootPath[o1] = "this";
										}

								}



						}

						// Dropping o1 leaves only its ancestors on the path for the caller.
						rootPath.Remove(o1);
						return areAllEquals;
				}

				/// <summary>
				/// Метод, проверяющий свойство на необходимость его игнорировать
				/// </summary>
				/// <param name="field"></param>
				/// <returns></returns>
				private bool ShouldIgnore(FieldInfo field)
				{
						// A field named type_info is skipped regardless of attributes.
						if (field.Name == "type_info")
						{
								return true;
						}
						foreach (var attribute in _ingnorableAttributes)
						{
								if (field.IsDefined(attribute, true))
								{
										return true;
								}
						}

						return false;
				}

				/// <summary>
				/// Метод, сравнивающий Dictionary
				/// </summary>
				/// <param name="dict1"></param>
				/// <param name="dict2"></param>
				/// <param name="rootPath"></param>
				/// <returns>
				/// Возвращает true, если Dictionary равны, в противном случае возвращает false
				///</returns>
				public bool AreDictionariesEqual(IDictionary dict1, IDictionary dict2, Dictionary<object, string> rootPath)
				{
						// Entries are paired by enumeration position, not looked up by key, so
						// dictionaries holding the same entries in a different order report
						// mismatches.
						IDictionaryEnumerator ide1 = dict1.GetEnumerator();
						IDictionaryEnumerator ide2 = dict2.GetEnumerator();

						bool end1 = ide1.MoveNext();
						bool end2 = ide2.MoveNext();
						int itemInd = 0;
						bool areAllEquals = true;


						while (end1 && end2)
						{
								rootPath[dict1] = ide1.Key.ToString();

								if (!AreEqual(ide1.Current, ide2.Current, rootPath))
								{
										print(rootPath);
										areAllEquals = false;
								}

								end1 = ide1.MoveNext();
								end2 = ide2.MoveNext();

								++itemInd;
						}

						// end1 and end2 mean an item remains, and they differ only when one side
						// is longer. Example: three entries against two stop after two pairs and
						// give the label "_endOfDictionary 2 (old: True; new: False)".
						bool bAreEnded = end1 == end2;

						if (!bAreEnded)
						{
								rootPath[dict1] = BuildName(end1, end2, "_endOfDictionary " + itemInd);
								print(rootPath);
								areAllEquals = false;
						}


						return areAllEquals;
				}

				/// <summary>
				/// Метод сравнивающий массивы
				/// </summary>
				/// <param name="array1"></param>
				/// <param name="array2"></param>
				/// <returns></returns>
				public bool AreCollectionsEqual(IEnumerable array1, IEnumerable array2)
				{
						return AreCollectionsEqual(array1, array2, new Dictionary<object, string>());
				}

				/// <summary>
				/// Метод сравнивающий массивы
				/// </summary>
				/// <param name="array1"></param>
				/// <param name="array2"></param>
				/// <param name="rootPath"></param>
				/// <returns></returns>
				public bool AreCollectionsEqual(IEnumerable array1, IEnumerable array2, Dictionary<object, string> rootPath)
				{
						IEnumerator ie1 = array1.GetEnumerator();
						IEnumerator ie2 = array2.GetEnumerator();

						bool end1 = ie1.MoveNext();
						bool end2 = ie2.MoveNext();
						int itemInd = 0;
						bool areAllEquals = true;

						while (end1 && end2)
						{
								rootPath[array1] = itemInd.ToString();
								if (!AreEqual(ie1.Current, ie2.Current, rootPath))
								{
										print(rootPath);
										areAllEquals = false;
								}

								end1 = ie1.MoveNext();
								end2 = ie2.MoveNext();

								++itemInd;
						}

						bool bAreEnded = end1 == end2;

						if (!bAreEnded)
						{
								// Example: a second collection with one extra item labels
								// "_endOfArray (old: False; new: True)".
								rootPath[array1] = BuildName(end1, end2, "_endOfArray");
								print(rootPath);
								areAllEquals = false;
						}


						return areAllEquals;
				}

				/// <summary>
				/// Сравенение примитивных типов
				/// </summary>
				/// <typeparam name="T"></typeparam>
				/// <param name="o1"></param>
				/// <param name="o2"></param>
				/// <param name="rootPath"></param>
				/// <returns></returns>
				public bool ArePrimitiveMembersEqual<T>(T o1, T o2, Dictionary<object, string> rootPath = null)
				{
						bool areMembersEqual = true;

						if (rootPath == null)
						{
								rootPath = new Dictionary<object, string>();
						}

						// Fields come from o1's runtime type, so o1 must be non-null and o2 an
						// instance of that same type for GetValue to succeed.
						Type t1 = o1.GetType();
						FieldInfo[] fis = t1.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

						foreach (System.Reflection.FieldInfo fi in fis)
						{
								if (ShouldIgnore(fi))
								{
										continue;
								}
								var v1 = fi.GetValue(o1);
								var v2 = fi.GetValue(o2);

								if (v1 == null && v2 == null)
								{
										continue;
								}

								// A null against a non-null value is reported for every field
								// type, not only primitives.
								if ((v1 == null && v2 != null) || (v1 != null && v2 == null))
								{
										rootPath[o1] = BuildName(v1, v2, fi.Name);
										print(rootPath);
										areMembersEqual = false;
										continue;
								}

								Type t = v1.GetType();

								if (t.IsPrimitive)
								{
										// int, float and double use the comparers above. For other
										// primitives such as bool or long, the != test only
										// compares box references, so Equals decides.
										if (_comparators.ContainsKey(t))
										{
												if (!_comparators[t](v1, v2))
												{
														rootPath[o1] = BuildName(v1, v2, fi.Name);
														print(rootPath);
														areMembersEqual = false;
												}
										}
										else if (v1 != v2 && !v1.Equals(v2))
										{
												rootPath[o1] = BuildName(v1, v2, fi.Name);
												print(rootPath);
												areMembersEqual = false;
										}
								}

						}

						return areMembersEqual;
				}

				public string BuildName(object o1, object o2, string fieldName)
				{
						// Example: BuildName(1, 2, "count") gives "count (old: 1; new: 2)".
						return string.Format("{0} (old: {1}; new: {2})", fieldName, o1, o2);
				}
		}


}
