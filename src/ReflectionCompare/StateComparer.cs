using System;
using System.Reflection;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ReflectionCompare
{
    /// <summary>
    /// Snapshots an object graph by reflection at construction and compares later snapshots with
    /// it.
    /// </summary>
    public class StateComparer
    {
        const string TYPE_KEY = "$Type";
        List<Type> _ingnorableAttributes;

        /// <summary>
        /// The first snapshot is taken now, so later changes to v show up as differences in
        /// CompareWith.
        /// </summary>
        public StateComparer(object v, params Type[] attrsToIgnore)
        {
            _ingnorableAttributes = new List<Type>(attrsToIgnore);
            _state = GetState(v, null);
        }

        ObjectState _state;

        public ObjectState State { get { return _state; } }

        Dictionary<object, string> _rootPath;
        public Dictionary<object, string> RootPath { get { return _rootPath; } }

        /// <summary>
        /// Takes a new snapshot of obj2 and fills RootPath with the differences found.
        /// </summary>
        public bool CompareWith(object obj2, Action<Dictionary<object, string>> printRoot = null)
        {
            var state2 = GetState(obj2, null);
            _rootPath = new Dictionary<object, string>();

#if DEBUG
            if (System.IO.Directory.Exists(@"C:\Work"))
            {
                System.IO.File.WriteAllText(@"C:\Work\old.json", JsonConvert.SerializeObject(_state, Formatting.Indented));
                System.IO.File.WriteAllText(@"C:\Work\new.json", JsonConvert.SerializeObject(state2, Formatting.Indented));
            }
#endif

            var comparer = new ObjectComparer(printRoot, new Type[0]);
            return comparer.AreEqual(_state, state2, _rootPath);
        }

        ObjectState GetState(object stateSource, List<object> breadcrumbs)
        {
            if (breadcrumbs == null)
            {
                breadcrumbs = new List<object>();
            }

            // Breadcrumbs hold only the current path, so an object met twice on separate branches
            // is captured twice, and only a true cycle throws.
            if (breadcrumbs.Contains(stateSource))
            {
                throw new Exception("Reference loop detected! " + stateSource.ToString());
            }

            if (stateSource == null)
            {
                throw new NullReferenceException("State source cannot be null!");
            }

            Type stateSourceType = stateSource.GetType();

            if (stateSource is System.Collections.IDictionary)
            {
                return GetDictionaryState((System.Collections.IDictionary)stateSource, breadcrumbs);
            }
            // Enums are not collections; they go through the object path below.
            if (stateSourceType.IsArray || stateSource is System.Collections.IList || stateSource is System.Array)
            {
                return GetCollectionState((System.Collections.IEnumerable)stateSource, breadcrumbs);
            }

            breadcrumbs.Add(stateSource);

            var state = new ObjectState
            {
                {TYPE_KEY, stateSourceType.Name}
            };

            CheckFields(stateSource, breadcrumbs, stateSourceType, state);

            CheckProperties(stateSource, breadcrumbs, stateSourceType, state);

            breadcrumbs.Remove(stateSource);

            return state;
        }

        void CheckFields(object stateSource, List<object> breadcrumbs, Type type, ObjectState state)
        {
            // Each type in the hierarchy is read with DeclaredOnly, so inherited fields, private
            // ones included, are captured too.
            var fieldList = new List<FieldInfo>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                fieldList.InsertRange(0, t.GetFields(BindingFlags.Public
                    | BindingFlags.NonPublic
                    | BindingFlags.Instance
                    | BindingFlags.DeclaredOnly));
            }
            FieldInfo[] fieldsToCheck = fieldList.ToArray();

            foreach (var item in fieldsToCheck)
            {
                if (ShouldIgnore(item))
                {
                    continue;
                }

                var fieldType = item.FieldType;

                if ((fieldType.IsClass || fieldType.IsInterface) && (fieldType != typeof(string)))
                {
                    object fieldValue = item.GetValue(stateSource);

                    // A field pointing back to an ancestor is skipped and left out of the state,
                    // not stored as null.
                    if (breadcrumbs.Contains(fieldValue))
                    {
                        continue;
                    }

                    if (fieldValue != null)
                    {
                        state[item.Name] = GetState(fieldValue, breadcrumbs);
                    }
                    else
                    {
                        state[item.Name] = null;
                    }
                }
                else
                {
                    state[item.Name] = item.GetValue(stateSource);
                }
            }

        }

        void CheckProperties(object stateSource, List<object> breadcrumbs, Type type, ObjectState state)
        {
        }

        bool ShouldIgnoreProperty(PropertyInfo property)
        {
            if (property.Name == "type_info")
            {
                return true;
            }

            foreach (var item in _ingnorableAttributes)
            {
                if (property.IsDefined(item, true))
                {
                    return true;
                }
            }

            return false;
        }

        ObjectState GetDictionaryState(System.Collections.IDictionary stateSource, List<object> breadcrumbs)
        {
            breadcrumbs.Add(stateSource);

            Type stateSourceType = stateSource.GetType();

            var state = new ObjectState
            {
                {TYPE_KEY, stateSourceType.Name}
            };

            // Keys and values are stored as two parallel lists; their order follows the
            // dictionary's own enumeration.
            state["$Keys"] = GetCollectionState(stateSource.Keys, breadcrumbs);
            state["$Values"] = GetCollectionState(stateSource.Values, breadcrumbs);

            breadcrumbs.Remove(stateSource);

            return state;
        }

        ObjectState GetCollectionState(System.Collections.IEnumerable stateSource, List<object> breadcrumbs)
        {
            breadcrumbs.Add(stateSource);

            Type stateSourceType = stateSource.GetType();
            var state = new ObjectState { 
                { TYPE_KEY, stateSourceType.Name } 
            };

            int i = 0;

            foreach (var item in stateSource)
            {
                // The index goes up even for skipped items, so the remaining items keep their
                // original positions.
                var itemName = "[" + i++ + "]";

                if (item == null)
                {
                    state[itemName] = null;
                    continue;
                }

                var type = item.GetType();

                if (type.IsClass && (type != typeof(string)))
                {
                    if (breadcrumbs.Contains(item))
                    {
                        continue;
                    }

                    if (item != null)
                    {
                        state[itemName] = GetState(item, breadcrumbs);
                    }
                    else
                    {
                        state[itemName] = null;
                    }
                }
                else
                {
                    state[itemName] = item;
                }
            }

            breadcrumbs.Remove(stateSource);

            return state;
        }

        bool ShouldIgnore(FieldInfo field)
        {
            if (field.Name == "type_info")
            {
                return true;
            }

            // ignore fields with specified attributes
            foreach (var item in _ingnorableAttributes)
            {
                if (field.IsDefined(item, true))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
