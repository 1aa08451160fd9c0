// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script; its coroutines run in the frame loop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            // A missing method throws here; Unity logs an error.
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        public void StopCoroutine(Coroutine routine) => EngineLoop.coroutines.ForEach(c => { if (c == routine) c.done = true; });

        public void StopCoroutine(IEnumerator routine) => EngineLoop.coroutines.ForEach(c => { if (c.owner == this && c.root == routine) c.done = true; });

        public void StopCoroutine(string methodName) => EngineLoop.coroutines.ForEach(c => { if (c.owner == this && c.method == methodName) c.done = true; });

        /// <summary>
        /// Runs as a coroutine, so StopAllCoroutines cancels it; Unity's does not.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }

        public void StopAllCoroutines() => EngineLoop.coroutines.ForEach(c => { if (c.owner == this) c.done = true; });
    }
}
