// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine): this is never Android, so creating
// one fails with PlatformNotSupportedException.
using System;

namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        internal AndroidJavaObject() => throw new PlatformNotSupportedException("Android Java classes exist only on Android.");

        public T Call<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
        public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException();
    }
}
