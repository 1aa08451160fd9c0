/*
 * Declares a string-keyed dictionary type that StateComparer fills with captured field values,
 * item indexes and nested states.
 */
using System.Collections.Generic;

namespace ReflectionCompare
{
    public class ObjectState : Dictionary<string, object>
    {
        public ObjectState()
        {
        }
    }
}
