/*
 * Declares an empty marker attribute that holds no data and adds no behaviour.
 */
using System;

namespace ReflectionCompare
{
    public class DoNotCompareAttribute : System.Attribute
    {
        public DoNotCompareAttribute() { }
    }
}
