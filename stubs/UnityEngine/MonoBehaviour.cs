// Stand-in for Unity's MonoBehaviour: scripts whose message methods (Awake, Start, Update, ...) the
// engine loop (Engine.cs) finds by name, and coroutines (Coroutines.cs).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }
    }
}
