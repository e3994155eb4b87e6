// Stand-in for Unity's SceneManager and AsyncOperation: a scene is a builder registered with
// Engine.RegisterScene; LoadSceneAsync loads it at the end of the current frame.

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; private set; }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueSceneLoad(sceneName, op);
            return op;
        }
    }
}
