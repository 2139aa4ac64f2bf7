/*
 * Renders a planar reflection for every non-overlay perspective camera that is not a reflection or
 * preview camera. It hooks URP's beginCameraRendering event. For each such camera it mirrors the
 * view across the target plane on one hidden camera shared by all instances, renders that camera
 * into a temporary HDR texture, and publishes the texture as the global shader texture
 * _PlanarReflectTex. Per camera the steps run in order: create the shared camera if needed, invert
 * culling, update the mirrored matrices, make sure the texture exists, render, restore culling,
 * then set the global texture. Disabling or destroying any instance unsubscribes it and releases
 * both the shared camera and that instance's texture.
 */
using UnityEngine;
using UnityEngine.Experimental;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

[ExecuteAlways]
public class PlanarReflect : MonoBehaviour
{
    /// <summary>
    /// Each value is a fraction of the screen size used by GetResolution: Full 1, High 0.667,
    /// Middle 0.5, Low 0.333, VeryLow 0.25.
    /// </summary>
    public enum ResolutionScale
    {
        Full,
        High,
        Middle,
        Low,
        VeryLow,
    }

    [System.Serializable]
    public class PlanarReflectSettings
    {
        public ResolutionScale resolutionScale = ResolutionScale.High;
        /// <summary>
        /// In world units; it shifts the d term of the reflection plane and the position of the
        /// oblique clip plane.
        /// </summary>
        public float clipPlaneOffset = 0.07f;
        /// <summary>
        /// -1 sets every bit, so all layers are reflected by default.
        /// </summary>
        public LayerMask reflectLayers = -1;
    }
    //反射面对象
    public GameObject targetPlane;
    //水平偏移
    public float m_planeOffset;
    public PlanarReflectSettings planarRelectSettings = new PlanarReflectSettings();
    /// <summary>
    /// Static, so one switch covers all instances; it is checked when subscribing and again at
    /// every camera render.
    /// </summary>
    public static bool isPlanarReflectEnable = true;

    //所有正在使用此平面反射功能的相机共享一个平面反射摄像机
    private static Camera _reflectionCamera;
    public static int planarReflectTexID = Shader.PropertyToID("_PlanarReflectTex");
    private RenderTexture _reflectionTexture;//临时反射图
    /// <summary>
    /// URP data of the shared camera; only the instance that creates the camera fills it, so in
    /// other instances it stays null.
    /// </summary>
    private UniversalAdditionalCameraData cameraData;

    private void OnEnable()
    {
        if (isPlanarReflectEnable)
        {
            // Removing the handler first keeps a single subscription even when OnEnable runs more
            // than once.
            RenderPipelineManager.beginCameraRendering -= DoPlanarReflect;
            RenderPipelineManager.beginCameraRendering += DoPlanarReflect;
        }
    }
    private void OnDisable()
    {
        CleanUp();
    }

    private void OnDestroy()
    {
        CleanUp();
    }

    /// <summary>
    /// Because the camera is static, disabling any one instance destroys the camera all instances
    /// share; the next DoPlanarReflect call creates a new one.
    /// </summary>
    private void CleanUp()
    {
        RenderPipelineManager.beginCameraRendering -= DoPlanarReflect;
        if (_reflectionCamera != null)
        {
            // Detaching the target first means the destroyed camera no longer points at the
            // texture that is released just below.
            _reflectionCamera.targetTexture = null;
            SafeDestroy(_reflectionCamera.gameObject);
            _reflectionCamera = null;
        }
        if (_reflectionTexture != null)
        {
            RenderTexture.ReleaseTemporary(_reflectionTexture);
            _reflectionTexture = null;
        }
        cameraData = null;
    }

    /// <summary>
    /// 销毁
    /// </summary>
    /// <param name="obj"></param>
    private void SafeDestroy(Object obj)
    {
        // Application.isEditor is also true in edit mode, where ExecuteAlways runs this code and
        // Destroy is not allowed, so the editor destroys immediately.
        if (Application.isEditor)
        {
            DestroyImmediate(obj);
        }
        else
        {
            Destroy(obj);
        }
    }
    void DoPlanarReflect(ScriptableRenderContext context, Camera cam)
    {
        if (!isPlanarReflectEnable) return;
        //跳过反射相机、预览相机和叠加相机; 反射只对透视相机进行
        if (!(cam.cameraType != CameraType.Reflection && cam.cameraType != CameraType.Preview && cam.GetUniversalAdditionalCameraData().renderType != CameraRenderType.Overlay) || cam.orthographic) return;

        if (targetPlane == null) targetPlane = gameObject;
        if (_reflectionCamera == null)
        {
            _reflectionCamera = CreateReflectCamera();
        }
        // The mirrored view matrix flips triangle winding, so culling is inverted only around the
        // reflection render and restored before the main camera draws.
        GL.invertCulling = true; //反转剔除

        UpdateReflectCamera(cam);
        CreatePlanarReflectionTexture();
        // Renders synchronously inside the current camera's callback, so the texture is filled
        // before that camera draws.
        UniversalRenderPipeline.RenderSingleCamera(context, _reflectionCamera);
        GL.invertCulling = false;//恢复剔除
        // Global, so any material can sample it; every rendering camera overwrites it with its own
        // reflection just before it renders.
        Shader.SetGlobalTexture(planarReflectTexID, _reflectionTexture);
    }

    /// <summary>
    /// The camera is disabled so it only draws when RenderSingleCamera is called on it; color and
    /// depth textures and shadows are turned off to keep that render cheap.
    /// </summary>
    Camera CreateReflectCamera()
    {
        var go = new GameObject("PlanarReflectCamera");
        var camera = go.AddComponent<Camera>();
        cameraData = go.GetComponent<UniversalAdditionalCameraData>();
        if (cameraData == null)
            cameraData = go.AddComponent<UniversalAdditionalCameraData>();
        cameraData.requiresColorOption = CameraOverrideOption.Off;
        cameraData.requiresDepthOption = CameraOverrideOption.Off;
        cameraData.renderShadows = false;

        camera.transform.SetPositionAndRotation(transform.position, transform.rotation);
        camera.enabled = false;

        // DontSave keeps this generated object out of saved scenes.
        go.hideFlags = HideFlags.DontSave;
        return camera;
    }

    /// <summary>
    /// 更新反射相机
    /// </summary>
    /// <param name="cam">当前渲染相机</param>
    void UpdateReflectCamera(Camera cam)
    {
        if (targetPlane == null) return;
        // The plane normal is the target's local up, and m_planeOffset slides the plane along that
        // normal.
        var reflectPlaneNormal = targetPlane.transform.up;
        var reflectPlanePos = targetPlane.transform.position + reflectPlaneNormal * m_planeOffset;

        //拷贝相机参数
        CopyCameraParams(cam, _reflectionCamera);

        //反射平面世界空间已知世界空间
        Vector4 planef = new Vector4(reflectPlaneNormal.x, reflectPlaneNormal.y, reflectPlaneNormal.z, -Vector3.Dot(reflectPlaneNormal, reflectPlanePos) - planarRelectSettings.clipPlaneOffset);
        // Example: an upward normal at height 1 with clipPlaneOffset 0.07 gives planef (0, 1, 0,
        // -1.07); the matrix then has m11 = -1 and m13 = 2.14, so y maps to 2.14 - y, a mirror
        // across y = 1.07.
        Matrix4x4 reflectionMatrix = CalculateReflectionMatrix(planef);
        //用平面修正后的摄像机位置

        Vector3 cameraPosition = cam.transform.position - new Vector3(0, reflectPlanePos.y * 2, 0);
        // Mirrors only the height across the plane's height: camera y 5 with plane y 1 gives 5 - 2
        // = 3, then ReflectPosition negates it to -3, which equals 2·1 - 5.
        Vector3 newpos = ReflectPosition(cameraPosition);
        //修正相机-只做反射时会导致剔除有问题
        _reflectionCamera.transform.forward = Vector3.Scale(cam.transform.forward, new Vector3(1, -1, 1));

        //用反射矩阵重新计算反射相机位置
        _reflectionCamera.worldToCameraMatrix = cam.worldToCameraMatrix * reflectionMatrix;

        //修改反射矩阵的上右前，来实现过滤反射摄像机内部采样
        Vector4 clipPlane = CameraSpacePlane(_reflectionCamera, reflectPlanePos - Vector3.up * planarRelectSettings.clipPlaneOffset, reflectPlaneNormal, 1.0f);
        // Builds the projection from the source camera, with its near plane replaced by the
        // reflection plane in camera space, so geometry on the far side of the plane is clipped.
        Matrix4x4 projection = cam.CalculateObliqueMatrix(clipPlane);
        //修改反射摄像机镜头
        _reflectionCamera.projectionMatrix = projection;

        _reflectionCamera.cullingMask = (int)planarRelectSettings.reflectLayers;
        // Once worldToCameraMatrix is assigned it drives the view, so this position and the
        // earlier forward only keep the transform in line with the mirrored camera.
        _reflectionCamera.transform.position = newpos;
    }

    /// <summary>
    /// Turns a world-space point and normal into a camera-space plane (n, -dot(p, n)); a sideSign
    /// of -1 flips the facing.
    /// </summary>
    Vector4 CameraSpacePlane(Camera cam, Vector3 pos, Vector3 normal, float sideSign)
    {
        // The caller subtracted up·clipPlaneOffset, so for an upward normal the two offsets cancel
        // and the plane passes through reflectPlanePos.
        Vector3 offsetPos = pos + normal * planarRelectSettings.clipPlaneOffset;
        Matrix4x4 m = cam.worldToCameraMatrix;
        Vector3 cPos = m.MultiplyPoint(offsetPos);
        Vector3 cNormal = m.MultiplyVector(normal).normalized * sideSign;
        return new Vector4(cNormal.x, cNormal.y, cNormal.z, -Vector3.Dot(cPos, cNormal));
    }

    /// <summary>
    /// 拷贝相机参数
    /// </summary>
    /// <param name="srcCam"></param>
    /// <param name="dstCam"></param>
    void CopyCameraParams(Camera srcCam, Camera dstCam)
    {
        // Only aspect, camera type, clear flags and field of view are copied; position and
        // matrices are set by UpdateReflectCamera.
        if (dstCam == null)
            return;
        dstCam.aspect = srcCam.aspect;
        dstCam.cameraType = srcCam.cameraType;
        dstCam.clearFlags = srcCam.clearFlags;
        dstCam.fieldOfView = srcCam.fieldOfView;
        dstCam.useOcclusionCulling = false;
        if (cameraData != null)
            cameraData.renderShadows = false;
    }

    /// <summary>
    /// Example: 1920×1080 at High gives (int)1280.64 = 1280 by (int)720.36 = 720; truncation always
    /// rounds down.
    /// </summary>
    void GetResolution(out int width, out int height)
    {
        switch (planarRelectSettings.resolutionScale)
        {
            case ResolutionScale.Full:
                width = Screen.width;
                height = Screen.height;
                break;
            case ResolutionScale.High:
                width = (int)(Screen.width * 0.667f);
                height = (int)(Screen.height * 0.667f);
                break;
            case ResolutionScale.Middle:
                width = (int)(Screen.width * 0.5f);
                height = (int)(Screen.height * 0.5f);
                break;
            case ResolutionScale.Low:
                width = (int)(Screen.width * 0.333f);
                height = (int)(Screen.height * 0.333f);
                break;
            case ResolutionScale.VeryLow:
                width = (int)(Screen.width * 0.25f);
                height = (int)(Screen.height * 0.25f);
                break;
            default:
                width = (int)(Screen.width * 0.5f);
                height = (int)(Screen.height * 0.5f);
                break;
        }
    }

    /// <summary>
    /// 创建反射纹理
    /// </summary>
    void CreatePlanarReflectionTexture()
    {
        // Created only once, so later changes to the screen size or resolutionScale apply only
        // after CleanUp releases the texture.
        if (_reflectionTexture == null)
        {
            GetResolution(out int width, out int height);
            // The 16-bit depth buffer lets the reflection render depth-test; the format is the
            // default HDR one with the sRGB flag set.
            _reflectionTexture = RenderTexture.GetTemporary(width, height, 16, GraphicsFormatUtility.GetGraphicsFormat(RenderTextureFormat.DefaultHDR, true));
        }
        _reflectionCamera.targetTexture = _reflectionTexture;
    }


    // 基于相机设置计算倾斜的VP矩阵
    private Matrix4x4 CalculateObliqueMatrix(Camera cam, Vector4 plane)
    {
        // q is the clip-space corner on the plane's side; the inverse projection brings it back to
        // camera space.
        Vector4 q = new Vector4(Mathf.Sign(plane.x), Mathf.Sign(plane.y), 1.0F, 1.0F);
        Vector4 v;
        Matrix4x4 projection = cam.projectionMatrix;
        projection = projection.inverse;
        v = projection.MultiplyPoint(q);

        // Scaling the plane so that its dot product with v equals 2 places that corner on the new
        // far plane.
        Vector4 clipPlane = plane * 2.0F / Vector4.Dot(plane, v);
        Vector4 newQ = clipPlane;

        Matrix4x4 viewMat = cam.projectionMatrix;
        Vector4 mNewQ = newQ - viewMat.GetRow(3);
        Matrix4x4 result = cam.projectionMatrix;
        // Keeps w away from zero, within ±0.0001, while keeping its sign.
        if (mNewQ.w < 0.0001f & mNewQ.w >= 0.0F)
        {
            mNewQ.w = 0.0001f;
        }
        else if (mNewQ.w > -0.0001F & mNewQ.w < 0.0F)
        {
            mNewQ.w = -0.0001f;
        }

        // Row 2 produces clip z, so replacing it moves the near plane onto the given plane.
        result.SetRow(2, mNewQ);
        return result;
    }


    /// <summary>
    /// 反射矩阵
    /// </summary>
    /// <param name="plane"></param>
    /// <returns></returns>
    private static Matrix4x4 CalculateReflectionMatrix(Vector4 plane)
    {
        // Each entry follows x' = x - 2(n·x + d)n for a unit normal n and offset d; the last row
        // stays (0, 0, 0, 1), so the result is affine.
        Matrix4x4 reflectionMat = Matrix4x4.identity;
        reflectionMat *= Matrix4x4.Scale(new Vector3(1, -1, 1));
        reflectionMat.m00 = (1F - 2F * plane[0] * plane[0]);
        reflectionMat.m01 = (-2F * plane[0] * plane[1]);
        reflectionMat.m02 = (-2F * plane[0] * plane[2]);
        reflectionMat.m03 = (-2F * plane[3] * plane[0]);

        reflectionMat.m10 = (-2F * plane[1] * plane[0]);
        reflectionMat.m11 = (1F - 2F * plane[1] * plane[1]);
        reflectionMat.m12 = (-2F * plane[1] * plane[2]);
        reflectionMat.m13 = (-2F * plane[3] * plane[1]);

        reflectionMat.m20 = (-2F * plane[2] * plane[0]);
        reflectionMat.m21 = (-2F * plane[2] * plane[1]);
        reflectionMat.m22 = (1F - 2F * plane[2] * plane[2]);
        reflectionMat.m23 = (-2F * plane[3] * plane[2]);

        reflectionMat.m30 = 0F;
        reflectionMat.m31 = 0F;
        reflectionMat.m32 = 0F;
        reflectionMat.m33 = 1F;

        return reflectionMat;
    }
    /// <summary>
    /// 反射位置
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private static Vector3 ReflectPosition(Vector3 pos)
    {
        // Mirrors across the y = 0 plane only; the caller shifts the height by twice the plane
        // height first.
        Vector3 reflectPos = new Vector3(pos.x, -pos.y, pos.z);
        return reflectPos;
    }
}
