// Stand-in for Facebook.Unity.FB (Facebook SDK): initialises locally, never signs in; app activation sends nothing.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }
    }
}
