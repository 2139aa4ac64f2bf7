/*
 * Drives the URP Depth of Field volume override from this camera. OnEnable fetches the shared
 * component by name, activates it and forces post-processing and a depth texture on the camera.
 * Each frame, Update sets the gaussian blur start and end from the distance to FocusOn. OnDisable
 * restores the saved post-processing flag and the pipeline's default depth-texture setting, and
 * deactivates the override. In the editor, a gizmo outlines the focus plane using FocusDistance,
 * which nothing else reads.
 */
using UnityEngine;

using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>  
/// 相机景深效果.(下设焦点可视）  
/// </summary> 
[ExecuteInEditMode]
public class CameraCustomDOF : MonoBehaviour
{
    [Tooltip("景深相关：聚焦点的距离，值0-100对应相机远近裁剪平面")]
    [Range(0f, 1f)]
    public float FocusDistance = 0.05f;

    [Tooltip("景深相关：聚焦范围")]
    [Range(0f, 1f)]
    public float FocusRange = 0.05f;

    [Tooltip("模糊相关：模糊扩散程度")]
    [Range(0.2f, 3.0f)]
    public float BlurSpread = 0.6f;

    [Tooltip("模糊相关：纹理采样遍历次数，值越大性能消耗越大")]
    [Range(0, 4)]
    public int BlurIterations = 2;

    [Tooltip("模糊相关：纹理采样分辨率，值越小性能消耗越大")]
    [Range(1, 8)]
    public int BlurDownSample = 3;

    public bool ShowGizmosWire = true;

    public Transform FocusOn;

    private const string dofName = "Depth of Field";

    private Material dMaterial;
    private Camera postCamera;
    UniversalAdditionalCameraData m_CameraData;
    /// <summary>
    /// Holds the camera's renderPostProcessing value from before OnEnable, so OnDisable can put it
    /// back.
    /// </summary>
    bool prePostSetting = false;

    /// <summary>
    /// Fetched lazily and cached, so it needs postCamera, which is set in Awake.
    /// </summary>
    public UniversalAdditionalCameraData CameraData
    {
        get
        {
            if (m_CameraData == null)
                m_CameraData = postCamera.GetUniversalAdditionalCameraData();
            return m_CameraData;
        }
    }

    private void Awake()
    {
        postCamera = GetComponent<Camera>();
    }

    /// <summary>
    /// Static, so every instance writes to the same volume component. Disabling any one of them
    /// deactivates it for all.
    /// </summary>
    private static DepthOfField depOfField;

    void OnEnable()
    {
        depOfField = URP_VolumeManager.instance.GetVolumeComp<DepthOfField>(dofName);
        if (depOfField != null)
        {
            depOfField.active = true;
            // Without the override flags, the gaussian start and end values written in Update
            // would not take effect in the volume.
            depOfField.gaussianStart.overrideState = true;
            depOfField.gaussianEnd.overrideState = true;
        }
        prePostSetting = CameraData.renderPostProcessing;
        CameraData.renderPostProcessing = true;
        CameraData.requiresDepthTexture = true;
    }

    void OnDisable()
    {
        CameraData.renderPostProcessing = prePostSetting;
        // Depth is reset to the pipeline asset's default rather than to a value saved earlier.
        CameraData.requiresDepthTexture = UniversalRenderPipeline.asset.supportsCameraDepthTexture;
        if (depOfField != null)
        {
            depOfField.active = false;
        }
    }

    private void OnDestroy()
    {
        if (depOfField != null)
        {
            depOfField.active = false;
        }
    }

    void Update()
    {
        if (FocusOn != null)
        {
            var distance = Vector3.Distance(FocusOn.position, postCamera.transform.position);
            float near = distance;
            // FocusRange is scaled by 100, so its 0 to 1 range covers up to 100 units. For
            // example, a distance of 10 with FocusRange 0.05 gives a blur start of 10 and an end
            // of 15.
            float far = distance + FocusRange * 100;
            depOfField.gaussianStart.value = near;
            depOfField.gaussianEnd.value = far;
        }
    }

    /// <summary>  
    /// 相机视图内容可视化（正方体内即可见物体部分在离相机最近裁剪面的呈现）  
    /// </summary>  
    void OnDrawGizmosSelected()
    {
        if (postCamera == null)
        {
            postCamera = GetComponent<Camera>();
        }

        if (enabled && ShowGizmosWire && !postCamera.orthographic)
        {
            // 聚焦距离（裁剪开始至上设距离）  
            var near = postCamera.nearClipPlane + FocusDistance * postCamera.farClipPlane;

            // 聚焦中点位置  
            // 聚焦中点到上设距离的距离  
            var z = this.transform.position.z + near;

            // 依照聚焦中点位置和聚焦中点到上设距离的距离确定聚焦中点位置Z值  
            Vector3 center = new Vector3(this.transform.position.x, this.transform.position.y, z);

            // 聚焦点  
            // 相机前方 聚焦中点到上设距离的距离  
            center = Vector3.forward * (near);

            // 聚焦范围  
            // 聚焦点区染色着绿  
            Gizmos.color = new Color(0, 1, 0, 0.2f);

            // 上设范围各轴宽度  
            // 相机垂直视角衰减（0.5）（360度内衰减180度）（该值与WireFrame部分的0.5用于检视器展示效果）  
            // Mathf.Deg2Rad（角度制还原成弧度制）  
            var fov = postCamera.fieldOfView / 2 * Mathf.Deg2Rad;

            // 相机垂直视角  
            // 上设距离的垂直高宽  
            var height = near * Mathf.Tan(fov) * 2;

            // 相机左右水平视角  
            // 上设距离的水平高宽  
            var width = height * postCamera.aspect;

            // 根据相机的世界位置和旋转角度进行坐标系变换  
            Gizmos.matrix = this.transform.localToWorldMatrix;

            // 相机前方的横宽厚度立方体对象  
            Gizmos.DrawCube(center, new Vector3(width, height, 0.01f));

            // 边线染色  
            Gizmos.color = Color.green;

            // 相机前方的横宽厚度线框立方体对象  
            Gizmos.DrawWireCube(center, new Vector3(width, height, 0.01f));
        }
    }
}
