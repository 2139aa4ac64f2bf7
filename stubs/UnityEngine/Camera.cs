// Plain stand-in of the Unity engine, not Unity's code: Camera's settings and matrices (view space
// looks down -z, OpenGL-style projection); nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraType
    {
        Game = 1,
        SceneView = 2,
        Preview = 4,
        Reflection = 8,
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        float? m_Aspect;
        Matrix4x4? m_WorldToCamera;
        Matrix4x4? m_Projection;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public CameraType cameraType { get; set; } = CameraType.Game;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool useOcclusionCulling { get; set; } = true;
        public RenderTexture targetTexture { get; set; }

        public float aspect
        {
            get { return m_Aspect ?? (float)Screen.width / Screen.height; }
            set { m_Aspect = value; }
        }

        /// <summary>From the transform until it is set.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return m_WorldToCamera ?? Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.localToWorldMatrix.inverse; }
            set { m_WorldToCamera = value; }
        }

        /// <summary>Perspective from fieldOfView, aspect and the clip planes until it is set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue)
                    return m_Projection.Value;
                float f = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
                float near = nearClipPlane, far = farClipPlane;
                return new Matrix4x4
                {
                    m00 = f / aspect,
                    m11 = f,
                    m22 = -(far + near) / (far - near),
                    m23 = -2f * far * near / (far - near),
                    m32 = -1f,
                };
            }
            set { m_Projection = value; }
        }

        /// <summary>
        /// The projection with its near plane replaced by clipPlane (camera space): the clip-space
        /// near plane becomes the given plane, the far plane is fitted to keep the frustum.
        /// </summary>
        public Matrix4x4 CalculateObliqueMatrix(Vector4 clipPlane)
        {
            Matrix4x4 m = projectionMatrix;
            Vector4 corner = m.inverse * new Vector4(Mathf.Sign(clipPlane.x), Mathf.Sign(clipPlane.y), 1f, 1f);
            Vector4 scaled = clipPlane * (2f * Vector4.Dot(m.GetRow(3), corner) / Vector4.Dot(clipPlane, corner));
            m.SetRow(2, scaled - m.GetRow(3));
            return m;
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>(false).FirstOrDefault(camera => camera.enabled && camera.gameObject.tag == "MainCamera"); }
        }
    }
}
