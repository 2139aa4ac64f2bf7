/*
 * Holds the settings of a side-scrolling follow camera and drives a CameraMove helper from
 * LateUpdate unless it is locked or paused; the helper is built in Awake around this component. On
 * enable, the object's own Camera is disabled and serves only as a source: its projection, clip
 * planes, pose and culling mask are copied onto a camera found by name. It also joins a static
 * list, so that on disable the newest still-active camera's settings are copied back. RecordParam
 * snapshots the tunable values that the Reset methods restore. Start creates the tint material
 * that SetColor and ChangeSceneColour drive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;

[ExecuteInEditMode]
public class Camera_Sidescroll : MonoBehaviour
{
    #region Parameter
    [HideInInspector]
    public bool useDeltaTime = false;

    [HideInInspector]
    public bool cameraReady = false;

    [HideInInspector]
    public Vector3 vecShackPos = Vector3.zero;

    [HideInInspector]
    public Vector3 lastPosition = Vector3.zero;

    [HideInInspector]
    public bool limitCameraSpeed = true;
    /// <summary>
    /// Starts at 16 rather than 0. A ResetCameraParam before any RecordParam therefore restores a
    /// distance of 16, while height, damping and maximum speed fall to zero and every bound flag to
    /// false.
    /// </summary>
    private float _ResetcameraDistance = 16f;
    /// <summary>
    /// Static, so every instance shares it. Each OnEnable appends its own Camera, which is null
    /// when no Camera component is present, and OnDisable prunes such entries.
    /// </summary>
    public static List<Camera> sceneCams = new List<Camera>();

    public Transform target;
    public TweenPingPong ppTween;
    public float cameraDistance;
    public float height;
    public float delatX;
    [Space(10)]
    public float Cube_x;
    public float Cube_y;
    public float Cube_z;
    /// <summary>
    /// InitParameter overwrites damping, maxCameraSpeed, uniform and minDelta in Awake, so
    /// inspector values for these four do not survive.
    /// </summary>
    public Vector3 damping;
    public Vector3 maxCameraSpeed;
    public float minDelta;
    public bool uniform;

    #region 边界

    [Space(10)]
    public float boundleft;
    public float boundright;
    public float boundfront;
    public float boundback;
    public float boundup;
    public float leftBoundOffset;
    public float rightBoundOffset;
    public bool enableBoundOffset;
    private bool _ResetEnableBoundOffset;
    #endregion

    [HideInInspector]
    public Material matBlackWhite;
    private bool _ResetlimitCameraSpeed;

    /// <summary>
    /// SetEnablebound sets all five flags together and SetCameraFocus clears them. Neither touches
    /// enableBoundOffset beyond SetCameraFocus forcing it on. ResetEnablebound and ResetCameraParam
    /// restore the last RecordParam values.
    /// </summary>
    [HideInInspector]
    public bool enableboundLeft;
    private bool _ResetEnableboundLeft;
    [HideInInspector]
    public bool enableboundRight;
    private bool _ResetEnableboundRight;
    [HideInInspector]
    public bool enableboundFront;
    private bool _ResetEnableboundFront;
    [HideInInspector]
    public bool enableboundBack;
    private bool _ResetEnableboundBack;
    [HideInInspector]
    public bool enableboundUp;
    private bool _ResetEnableboundUp;
    private float _Resetheight;
    private Vector3 _ResetMaxSpeed;
    private Vector3 _Resetdamping;

    private bool m_bLock = false;
    private bool m_bPause = false;
    private bool m_bUseRTEffect = false;

    private bool m_bCuteMode = false;
    public bool _bCuteMode
    {
        get { return m_bCuteMode; }
        set 
        { 
            m_bCuteMode = value;
        }
    }
    
    private float m_fNextBoundL = 0;
    public float _fNextBoundL
    {
        get { return m_fNextBoundL; }
        set
        {
            m_fNextBoundL = value;
        }
    }

    private float m_fNextBoundR = 0;
    public float _fNextBoundR
    {
        get { return m_fNextBoundR; }
        set
        {
            m_fNextBoundR = value;
        }
    }


    public CameraMove cameraMove;
    #endregion

    private Camera curCamera;
    /// <summary>
    /// Found by name on first use and then cached. While no such object exists, every access
    /// repeats the scene search and returns null, which CopyCameraData tolerates.
    /// </summary>
    public Camera CurCamera
    {
        get
        {
            if (curCamera == null)
            {
                GameObject modelObj = GameObject.Find("ModelCamera");
                if (modelObj != null)
                {
                    curCamera = modelObj.GetComponent<Camera>();
                }
            }
            return curCamera;
        }
    }

    private Camera thisCamera;
    private UniversalAdditionalCameraData m_CameraData;

    public UniversalAdditionalCameraData CameraData
    {
        get
        {
            if (m_CameraData == null)
                m_CameraData = CurCamera.GetUniversalAdditionalCameraData();
            return m_CameraData;
        }
    }

    private RenderTexture m_rtEffect;


    #region Mono function
    protected void Awake()
    {
        InitParameter();
    }

    protected void OnEnable()
    {
        InitCamera();

        cameraMove.FollowCameraMoveImmediate();

        sceneCams.Add(thisCamera);
    }

    protected void Start()
    {
        InitMaterial();
    }

    /// <summary>
    /// Lock and pause both skip the move update and the timer check, so a pending callback's
    /// countdown stalls until both are cleared.
    /// </summary>
    protected void LateUpdate()
    {
        if (m_bLock)
            return;
        if (m_bPause)
            return;

        cameraMove.Update();

        CheckTimerCallBack();
    }

    protected void OnDisable()
    {
        // Walks the list backwards so RemoveAt does not skip the next entry. Null, own and
        // inactive cameras are dropped. Only the most recent remaining camera, which is the first
        // survivor met and so the last in the list, has its settings copied onto CurCamera.
        for (int i = sceneCams.Count - 1; i >= 0; i--)
        {
            if (sceneCams[i] == null || sceneCams[i] == thisCamera || !sceneCams[i].gameObject.activeSelf)
            {
                sceneCams.RemoveAt(i);
            }
            else if (i == sceneCams.Count - 1)
            {
                CopyCameraData(sceneCams[i], CurCamera);
            }
        }
    }

    protected void OnDestroy()
    {
        Release();
    }

    #endregion

    #region 内部Private 函数
    /// <summary>
    /// The subclass override replaces this body instead of calling it, so changes to these defaults
    /// must be repeated there.
    /// </summary>
    protected virtual void InitParameter()
    {
        cameraMove = new CameraMove(this);

        lastPosition = cameraMove.m_Trans.position;

        damping = new Vector3(0.1f, 0.1f, 0.1f);
        maxCameraSpeed = new Vector3(10f, 10f, 10f);
        uniform = true;
        minDelta = 0.001f;

        enableBoundOffset = true;

        // When the object exists but lacks a Bundle_Scene, the serialized bounds are kept. Only a
        // missing object resets them to 0, 0, -20 and 20.
        GameObject obj = GameObject.Find("Bundlescene");
        if (obj != null)
        {
            Bundle_Scene bundScene = obj.GetComponent<Bundle_Scene>();
            if (bundScene != null)
            {
                boundleft = bundScene.boundleft;
                boundright = bundScene.boundright;
                boundfront = bundScene.boundfront;
                boundback = bundScene.boundback;
            }
        }
        else
        {
            boundleft = 0;
            boundright = 0;
            boundfront = -20;
            boundback = 20;
        }

        
    }

    protected void InitMaterial()
    {
        // Created in Start, after OnEnable, so SetColor and ChangeSceneColour return early until
        // then. Release destroys it.
        matBlackWhite = new Material(Shader.Find("Custom/ColourChange"));

        if (null != target)
        {
            cameraMove.SetBornPos(target.position);
        }
    }

    protected void InitCamera()
    {
        thisCamera = GetComponent<Camera>();

        if (thisCamera != null)
        {
            thisCamera.enabled = false;
        }

        CopyCameraData();
    }

    protected void Release()
    {
        DestroyImmediate(matBlackWhite);
    }
    #endregion

    #region public 函数

    /// <summary>
    /// Returns false and changes nothing when the material is absent or already has this colour.
    /// White turns the effect off: Camera.main loses its target texture and ChangeSceneColour stops
    /// setting _Float1. Any other colour turns it on. For example, grey then white both return
    /// true, and only between the two calls does ChangeSceneColour act.
    /// </summary>
    public bool SetColor(Color color)
    {
        if (null == matBlackWhite)
            return false;

        if (matBlackWhite.color.Equals(color))
            return false;

        if (color.Equals(Color.white))
        {
            if (null != Camera.main)
                Camera.main.targetTexture = null;
            m_bUseRTEffect = false;
        }
        else
        {
            m_bUseRTEffect = true;
        }

        matBlackWhite.color = color;

        return true;
    }

    public void ChangeSceneColour(float fNum)
    {
        if (matBlackWhite == null)
            return;

        if (m_bUseRTEffect)
            matBlackWhite.SetFloat("_Float1", fNum);
    }

    public void SetCameraLock(bool bLock)
    {
        m_bLock = bLock;
    }

    public void SetCameraPause(bool pause)
    {
        m_bPause = pause;
    }

    /// <summary>
    /// Unlike SetCameraParam, this also clears all five bound flags and useDeltaTime while forcing
    /// bound offsets on. Calling RecordParam beforehand lets ResetCameraParam undo this.
    /// </summary>
    public void SetCameraFocus(float fDistance, float fHeight, Vector3 vecDamping, Vector3 vecMaxSpeed)
    {
        cameraDistance = fDistance;
        height = fHeight;
        damping = vecDamping;
        maxCameraSpeed = vecMaxSpeed;
        useDeltaTime = false;

        enableboundFront = false;
        enableboundBack = false;
        enableboundLeft = false;
        enableboundRight = false;
        enableboundUp = false;
        enableBoundOffset = true;
    }


    /// <summary>
    /// Leaves the bound flags and useDeltaTime as they are. It is the only setter here for delatX,
    /// which no Reset method restores.
    /// </summary>
    public void SetCameraParam(float fDistance, float fHeight, float fDeltaX, Vector3 vecDamping, Vector3 vecMaxSpeed)
    {
        cameraDistance = fDistance;
        height = fHeight;
        damping = vecDamping;
        maxCameraSpeed = vecMaxSpeed;
        delatX = fDeltaX;
    }

    /// <summary>
    /// Reads trans.position, so trans must not be null; SetCamerTargetNull is the path for
    /// clearing. Immediate calls use SetTargetPos, others SetBornPos.
    /// </summary>
    public void SetCamerTarget(Transform trans, bool immediately = false)
    {
        target = trans;

        if (immediately)
        {
            cameraMove.SetTargetPos(target.position);
        }
        else
        {
            cameraMove.SetBornPos(target.position);
        }

        cameraMove.ECameraMoveType = CameraMove.CameraMoveType.FollowTarget;
    }

    public void SetCamerTargetNull()
    {
        target = null;
        cameraMove.velocity = Vector3.zero;
        cameraMove.ECameraMoveType = CameraMove.CameraMoveType.FollowTarget;
    }

    /// <summary>
    /// Restores the last RecordParam snapshot, except limitCameraSpeed, which ResetCameraSpeedLimit
    /// handles separately.
    /// </summary>
    public void ResetCameraParam()
    {
        useDeltaTime = false;

        cameraDistance = _ResetcameraDistance;
        height = _Resetheight;
        damping = _Resetdamping;
        maxCameraSpeed = _ResetMaxSpeed;

        enableboundFront = _ResetEnableboundFront;
        enableboundBack = _ResetEnableboundBack;
        enableboundLeft = _ResetEnableboundLeft;
        enableboundRight = _ResetEnableboundRight;
        enableboundUp = _ResetEnableboundUp;
        enableBoundOffset = _ResetEnableBoundOffset;
    }

    public void ResetCameraSpeedLimit()
    {
        limitCameraSpeed = _ResetlimitCameraSpeed;
    }

    public void ClearCamera()
    {
        m_bCuteMode = false;
    }

    public void SetEnablebound(bool bBound)
    {
        enableboundLeft = bBound;
        enableboundRight = bBound;
        enableboundBack = bBound;
        enableboundFront = bBound;
        enableboundUp = bBound;
    }

    public void ResetEnablebound()
    {
        enableboundLeft = _ResetEnableboundLeft;
        enableboundRight = _ResetEnableboundRight;
        enableboundBack = _ResetEnableboundBack;
        enableboundFront = _ResetEnableboundFront;
        enableboundUp = _ResetEnableboundUp;
        enableBoundOffset = _ResetEnableBoundOffset;
    }

    public void SetBackBound(float left, float right, float front, float back)
    {
        boundleft = left;
        boundright = right;
        boundfront = front;
        boundback = back;
    }

    /// <summary>
    /// When right exceeds left, both bounds collapse to their midpoint. For example, left -10 and
    /// right 30 give an offset of 20, so both become 10. Equal or reversed inputs are stored
    /// unchanged.
    /// </summary>
    public void SetBackBoundH(float left, float right)
    {
        if (right > left)
        {
            float offset = (right - left) / 2;
            boundleft = left + offset;
            boundright = right - offset;
        }
        else
        {
            boundleft = left;
            boundright = right;
        }
    }

    public void SetBoundLeftCute(float left)
    {
        boundleft = left;
    }

    public void SetBoundRightCute(float right)
    {
        boundright = right;
    }

    public void SetBackBoundV(float up, float down)
    {
        boundfront = up;
        boundback = down;
    }

    public void SetBoundOffset(float leftOffset, float rightOffset)
    {
        leftBoundOffset = leftOffset;
        rightBoundOffset = rightOffset;
    }
    #endregion
    #region 异步回调
    float timer;
    System.Action m_callBack;
    /// <summary>
    /// Replaces any pending callback and its remaining time rather than queuing a second one.
    /// </summary>
    void SetTimerCallBack(float time, System.Action callback)
    {
        m_callBack = callback;
        timer = time;
    }
    /// <summary>
    /// Counts down by the frame's delta time, fires once at zero or below, then clears the
    /// callback. For example, 0.5 seconds at a steady 60 frames per second fires after about thirty
    /// checks. A time of 0 fires on the next check.
    /// </summary>
    protected void CheckTimerCallBack()
    {
        if (m_callBack == null)
        {
            timer = 0;
            return;
        }
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            timer = 0;
            m_callBack();
            m_callBack = null;
        }
    }
    #endregion

    /// <summary>
    /// A new call overwrites the previous snapshot. delatX is not included.
    /// </summary>
    public void RecordParam()
    {
        _ResetEnableboundLeft = enableboundLeft;
        _ResetEnableboundRight = enableboundRight;
        _ResetEnableboundFront = enableboundFront;
        _ResetEnableboundBack = enableboundBack;
        _ResetEnableboundUp = enableboundUp;

        _ResetcameraDistance = cameraDistance;
        _Resetheight = height;
        _ResetMaxSpeed = maxCameraSpeed;
        _Resetdamping = damping;
        _ResetlimitCameraSpeed = limitCameraSpeed;
        _ResetEnableBoundOffset = enableBoundOffset;
    }

    /// <summary>
    /// 获取自由移动偏移量 X
    /// </summary>
    public float GetOffSetX()
    {
        return cameraMove.GetOffSetX();
    }

    /// <summary>
    /// 获取单独追踪offset
    /// </summary>
    public float GetCameraSingleMovePosX()
    {
        return cameraMove.GetCameraSingleMovePosX();
    }

    public void ClearCameraControl()
    {
        cameraMove.ClearCameraControl();
    }

    public void CopyCameraData()
    {
        CopyCameraData(thisCamera, CurCamera);
    }

    /// <summary>
    /// Orthographic size is copied only from an orthographic source, while field of view is copied
    /// either way. The destination also takes the source's world position and rotation.
    /// </summary>
    public virtual void CopyCameraData(Camera fromCamera, Camera toCamera)
    {
        if (fromCamera == null || toCamera == null)
            return;

        toCamera.orthographic = fromCamera.orthographic;
        if(fromCamera.orthographic)
            toCamera.orthographicSize = fromCamera.orthographicSize;
        toCamera.fieldOfView = fromCamera.fieldOfView;
        toCamera.nearClipPlane = fromCamera.nearClipPlane;
        toCamera.farClipPlane = fromCamera.farClipPlane;
        toCamera.transform.SetPositionAndRotation( fromCamera.transform.position, fromCamera.transform.rotation);
        toCamera.cullingMask = fromCamera.cullingMask;
    }
}
