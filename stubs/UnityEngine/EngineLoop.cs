// Plain stand-in of the Unity engine, not Unity's code: the engine's frame and its clock.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>The stand-in's one call of its own: what the engine does each frame.</summary>
    public static class EngineLoop
    {
        public static void RunFrame(float deltaTime)
        {
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            foreach (MonoBehaviour behaviour in Running())
            {
                if (!behaviour.started && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            }
            Send("Update");
            Send("LateUpdate");
            foreach (Camera camera in Object.FindObjectsOfType<Camera>(false))
            {
                if (camera && camera.enabled)
                    RenderPipelineManager.BeginCameraRendering(new ScriptableRenderContext(), camera);
            }
        }

        static MonoBehaviour[] Running()
        {
            return Object.FindObjectsOfType<MonoBehaviour>(false).Where(IsRunning).ToArray();
        }

        static bool IsRunning(MonoBehaviour behaviour)
        {
            return behaviour && behaviour.enabled && behaviour.awoken && behaviour.gameObject.activeInHierarchy;
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in Running())
            {
                if (IsRunning(behaviour) && behaviour.started)
                    behaviour.Call(message);
            }
        }
    }
}
