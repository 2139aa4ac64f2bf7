// Plain stand-in of Unity's render pipeline core and Universal Render Pipeline, not their code:
// volumes and camera data hold their values; the renderer is not rebuilt and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;

        internal static void BeginCameraRendering(ScriptableRenderContext context, Camera camera)
        {
            beginCameraRendering?.Invoke(context, camera);
        }
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile profile;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// Duplicates of a type are appended here; URP's Add throws when the profile already holds
        /// that type.
        /// </summary>
        public T Add<T>() where T : VolumeComponent, new()
        {
            T component = new T();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public class FloatParameter
    {
        public float value;
        public bool overrideState;

        public FloatParameter(float value) { this.value = value; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType
    {
        Base,
        Overlay,
    }

    public enum CameraOverrideOption
    {
        Off,
        On,
        UsePipelineSettings,
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
        public bool requiresDepthTexture;
        public CameraOverrideOption requiresColorOption = CameraOverrideOption.UsePipelineSettings;
        public CameraOverrideOption requiresDepthOption = CameraOverrideOption.UsePipelineSettings;
        public bool renderShadows = true;
        public CameraRenderType renderType = CameraRenderType.Base;
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's UniversalAdditionalCameraData, added when missing.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            UniversalAdditionalCameraData data = camera.gameObject.GetComponent<UniversalAdditionalCameraData>();
            if (data == null)
                data = camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            return data;
        }
    }

    public class UniversalRenderPipelineAsset : ScriptableObject
    {
        public bool supportsCameraDepthTexture;
    }

    public static class UniversalRenderPipeline
    {
        /// <summary>
        /// Never null here; URP gives the active pipeline asset, null when none is set.
        /// </summary>
        public static UniversalRenderPipelineAsset asset { get; } = new UniversalRenderPipelineAsset();

        /// <summary>Draws nothing: the renderer is not rebuilt.</summary>
        public static void RenderSingleCamera(ScriptableRenderContext context, Camera camera) { }
    }

    public class DepthOfField : VolumeComponent
    {
        public FloatParameter gaussianStart = new FloatParameter(10f);
        public FloatParameter gaussianEnd = new FloatParameter(30f);
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        None = 0,
        R16G16B16A16_SFloat = 48,
    }

    public static class GraphicsFormatUtility
    {
        public static GraphicsFormat GetGraphicsFormat(RenderTextureFormat format, bool isSRGB)
        {
            // Only DefaultHDR maps here and isSRGB is ignored; Unity maps every format.
            return format == RenderTextureFormat.DefaultHDR ? GraphicsFormat.R16G16B16A16_SFloat : GraphicsFormat.None;
        }
    }
}
