/*
 * Moves a side-scrolling camera transform each frame, reading every setting live from a
 * Camera_Sidescroll component. Update dispatches on ECameraMoveType: follow the target, apply a
 * curve-timed offset, or apply separate x and y curves. Each path first moves syncPos, a dead-zone
 * point that trails the target. CulculateCameraPosOffset then turns syncPos into the desired
 * position tempPos, and that position is clamped to bounds. Finally, CameraPositionCorrect or
 * CurveCameraPosCorrect adds shake and writes the transform. Both curve modes return to following
 * when their curve ends. The public Set methods place the camera at once instead.
 */
using UnityEngine;

public class CameraMove
{
    public enum CameraMoveType
    {
        FollowTarget = 0,
        KeepOffset,
        XYCurve
    }

    public Vector3 velocity;
    public float fPreCameraPosX;

    /// <summary>
    /// Target, bounds, damping, speeds, offsets and the shake vector are all read through this
    /// reference on every call.
    /// </summary>
    protected Camera_Sidescroll m_sideScroll;
    /// <summary>
    /// In KeepOffset mode this curve scales the whole offset. In XYCurve mode it scales x, and
    /// cameraStrategy1 scales y.
    /// </summary>
    protected CameraCurveStrategy cameraStrategy;
    protected CameraCurveStrategy cameraStrategy1;

    // Camera
    public Transform m_Trans;

    /// <summary>
    /// The desired camera position. Each move path rebuilds it from syncPos, clamps it, then writes
    /// it to m_Trans; GetTargetPos returns it.
    /// </summary>
    protected Vector3 tempPos;
    /// <summary>
    /// The displacement reached when the curve value is 1. KeepOffset uses all three axes; XYCurve
    /// sets and uses only x and y.
    /// </summary>
    protected Vector3 offset;
    
    // 调试
    public bool FreezeAxisY;

    /// <summary>
    /// When useDeltaTime is false, smoothing uses unscaled time, so the camera keeps moving while
    /// the game is paused or slowed.
    /// </summary>
    protected float DeltaTime
    {
        get
        {
            return m_sideScroll.useDeltaTime ? Time.deltaTime : Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// An extra offset taken from ppTween's current value, or zero when there is no tween.
    /// </summary>
    protected Vector3 vecAssist
    {
        get
        {
            return m_sideScroll.ppTween == null ? Vector3.zero : m_sideScroll.ppTween.value;
        }
    }

    // 剧烈偏移相关
    protected bool yFree;
    /// <summary>
    /// When xFree is set, the left and right x clamps are skipped. When yFree is set, the correct
    /// methods skip the upper y bound and CalSyncPosition skips its y ≥ 0 floor. Curve setup sets
    /// both flags; ending a curve or ClearCameraControl clears them.
    /// </summary>
    protected bool xFree;
    protected bool enableboundLeft
    {
        get
        {
            return m_sideScroll.enableboundLeft;
        }
    }
    protected bool enableboundRight
    {
        get
        {
            return m_sideScroll.enableboundRight;
        }
    }

    protected bool enableboundFront
    {
        get
        {
            return m_sideScroll.enableboundFront;
        }
    }
    protected bool enableboundBack
    {
        get
        {
            return m_sideScroll.enableboundBack;
        }
    }

    /// <summary>
    /// As the clamps use them, boundleft is the largest allowed x and boundright the smallest.
    /// boundfront is the smallest z, boundback the largest z, and boundup the largest y.
    /// </summary>
    protected float BoundLeft
    {
        get
        {
            return m_sideScroll.boundleft;
        }
    }
    protected float BoundRight
    {
        get
        {
            return m_sideScroll.boundright;
        }
    }

    protected float BoundFront
    {
        get
        {
            return m_sideScroll.boundfront;
        }
    }
    protected float BoundBack
    {
        get
        {
            return m_sideScroll.boundback;
        }
    }

    protected bool enableboundUp
    {
        get
        {
            return m_sideScroll.enableboundUp;
        }
    }
    protected float BoundUp
    {
        get
        {
            return m_sideScroll.boundup;
        }
    }

    /// <summary>
    /// A value of exactly zero is treated as unset, and the follow paths replace it with the
    /// target's position.
    /// </summary>
    public Vector3 syncPos;
    public CameraMoveType ECameraMoveType = CameraMoveType.FollowTarget;
    /// <summary>
    /// The last x written to the transform by the correct methods, before any later clamps.
    /// GetOffSetX compares it with fPreCameraPosX.
    /// </summary>
    protected float m_fCurCameraSingleMovePosX = 0;

    public CameraMove(Camera_Sidescroll camera_Sidescroll)
    {
        m_sideScroll = camera_Sidescroll;
        // When no CurCamera is assigned, the component's own transform is moved.
        m_Trans = m_sideScroll.CurCamera != null ? m_sideScroll.CurCamera.transform : m_sideScroll.transform;
        cameraStrategy = new CameraCurveStrategy();
        cameraStrategy1 = new CameraCurveStrategy();
        yFree = false;
        xFree = false;
        syncPos = Vector3.zero;
    }

    public void Update()
    {
        CalculateCameraMove();
    }

    protected void CalculateCameraMove()
    {
        if (ECameraMoveType == CameraMoveType.FollowTarget)
        {
            FollowCameraMove();
        }
        else if (ECameraMoveType == CameraMoveType.KeepOffset)
        {
            FixedOffsetCameraMove();
        }
        else if (ECameraMoveType == CameraMoveType.XYCurve)
        {
            TrackCameraMove();
        }
    }

    protected virtual void FollowCameraMove()
    {

        if (m_sideScroll.target)
        {
            CalSyncPosition(m_sideScroll.target.position);
            // Because of this check, a syncPos that lands exactly on the origin is also reset to
            // the target.
            if (syncPos == Vector3.zero)
            {
                syncPos = m_sideScroll.target.position;
            }
            CulculateCameraPosOffset(syncPos, m_sideScroll.delatX);
            // The assist offset is added before the horizontal clamp. Shake is added later, in
            // CameraPositionCorrect.
            tempPos += vecAssist;
            CheckCameraBoundH();
            // Within minDelta, tempPos is written unsmoothed and the camera snaps the last small
            // step.
            if ((m_Trans.position - tempPos).magnitude > m_sideScroll.minDelta)
            {
                if (m_sideScroll.uniform)
                {
                    float fSign = Mathf.Sign(tempPos.x - m_Trans.position.x);
                    // The constant speed is maxCameraSpeed.x × 0.06 / damping.x per second. For
                    // example, speed 10 with damping 0.3 moves 2 units per second toward the
                    // target.
                    float fTimeBase = (0.06f / m_sideScroll.damping.x);
                    float movePosX = m_Trans.position.x + m_sideScroll.maxCameraSpeed.x * fTimeBase * fSign * DeltaTime;
                    // When the fixed step would pass the target, tempPos.x keeps the target value,
                    // so the camera lands on it instead of overshooting.
                    if (fSign > 0 && movePosX <= tempPos.x)
                    {
                        tempPos.x = movePosX;
                    }
                    else if (fSign < 0 && movePosX >= tempPos.x)
                    {
                        tempPos.x = movePosX;
                    }
                }
                else
                {
                    // The ref velocity fields carry SmoothDamp's state between frames, one per
                    // axis.
                    tempPos.x = Mathf.SmoothDamp(m_Trans.position.x, tempPos.x, ref velocity.x, m_sideScroll.damping.x, m_sideScroll.maxCameraSpeed.x, DeltaTime);
                }
                tempPos.y = Mathf.SmoothDamp(m_Trans.position.y, tempPos.y, ref velocity.y, m_sideScroll.damping.y, m_sideScroll.maxCameraSpeed.y, DeltaTime);
                tempPos.z = Mathf.SmoothDamp(m_Trans.position.z, tempPos.z, ref velocity.z, m_sideScroll.damping.z, m_sideScroll.maxCameraSpeed.z, DeltaTime);
            }
            CameraPositionCorrect();
        }
    }

    /// <summary>
    /// Same pipeline as the follow path but with no smoothing, so the camera jumps straight to the
    /// clamped desired position.
    /// </summary>
    public void FollowCameraMoveImmediate()
    {
        if (m_sideScroll.target)
        {
            CalSyncPosition(m_sideScroll.target.position);
            if (syncPos == Vector3.zero)
            {
                syncPos = m_sideScroll.target.position;
            }
            CulculateCameraPosOffset(syncPos, m_sideScroll.delatX);
            tempPos += vecAssist;
            CheckCameraBoundH();
            CameraPositionCorrect();
        }
    }

    protected void FixedOffsetCameraMove()
    {
        float val = 0;
        bool bFinish = false;
        cameraStrategy.Update(ref val, ref bFinish);
        if (!bFinish)
        {
            // The curve value scales the offset, so a value of 0.5 places the camera at half of
            // offset from the target.
            CalSyncPosition(m_sideScroll.target.position + offset * val);
            CulculateCameraPosOffset(syncPos, m_sideScroll.delatX);
            CheckCameraBoundH();
            CameraPositionCorrect();
        }
        else
        {
            // Once the curve ends, following resumes and both axis freedoms are cleared, so normal
            // bounds apply again.
            ECameraMoveType = CameraMoveType.FollowTarget;
            xFree = false;
            yFree = false;
        }
    }

    protected void TrackCameraMove()
    {
        float valx = 0;
        float valy = 0;
        bool bFinish = false;
        cameraStrategy.Update(ref valx, ref bFinish);
        // Both curves share the same duration, and the flag left after the second update decides
        // whether this frame finishes.
        cameraStrategy1.Update(ref valy, ref bFinish);
        if (!bFinish)
        {
            // z comes straight from the target; only x and y are offset by the curves.
            Vector3 pos = new Vector3(offset.x * valx + m_sideScroll.target.position.x, offset.y * valy + m_sideScroll.target.position.y, m_sideScroll.target.position.z);
            CalSyncPosition(pos);
            CulculateCameraPosOffset(syncPos, m_sideScroll.delatX);
            CurveCameraPosCorrect();
        }
        else
        {
            ECameraMoveType = CameraMoveType.FollowTarget;
            xFree = false;
            yFree = false;
        }
    }

    protected void CurveCameraPosCorrect()
    {
        // Shake is added before the clamps, so it cannot carry the camera past an enabled bound.
        // Unlike CameraPositionCorrect, this method also applies the left and right x clamps here.
        tempPos += m_sideScroll.vecShackPos;
        if (m_sideScroll.enableboundFront)
        {
            if (tempPos.z <= m_sideScroll.boundfront)
            {
                tempPos.z = m_sideScroll.boundfront;
            }
        }

        if (m_sideScroll.enableboundBack)
        {
            if (tempPos.z >= m_sideScroll.boundback)
            {
                tempPos.z = m_sideScroll.boundback;
            }
        }

        if (m_sideScroll.enableboundUp && !yFree)
        {
            if (tempPos.y >= m_sideScroll.boundup)
            {
                tempPos.y = m_sideScroll.boundup;
            }
        }
        if (m_sideScroll.enableboundLeft && !xFree)
        {
            if (tempPos.x > BoundLeft)
            {
                tempPos.x = BoundLeft;
            }
        }
        if (m_sideScroll.enableboundRight && !xFree)
        {
            if (tempPos.x < BoundRight)
            {
                tempPos.x = BoundRight;
            }
        }
        m_Trans.position = tempPos;
        // Shift the previous frame's x before storing the new one, so GetOffSetX returns the
        // per-frame x movement.
        fPreCameraPosX = m_fCurCameraSingleMovePosX;
        m_fCurCameraSingleMovePosX = tempPos.x;

        if (!m_sideScroll.cameraReady)
        {
            m_sideScroll.cameraReady = true;
        }
    }

    protected void CameraPositionCorrect()
    {
        // The front, back and up clamps run after shake is added. Horizontal bounds were already
        // applied by CheckCameraBoundH before this call.
        tempPos += m_sideScroll.vecShackPos;
        if (m_sideScroll.enableboundFront)
        {
            if (tempPos.z <= m_sideScroll.boundfront)
            {
                tempPos.z = m_sideScroll.boundfront;
            }
        }

        if (m_sideScroll.enableboundBack)
        {
            if (tempPos.z >= m_sideScroll.boundback)
            {
                tempPos.z = m_sideScroll.boundback;
            }
        }

        if (m_sideScroll.enableboundUp && !yFree)
        {
            if (tempPos.y >= m_sideScroll.boundup)
            {
                tempPos.y = m_sideScroll.boundup;
            }
        }
        m_Trans.position = tempPos;
        fPreCameraPosX = m_fCurCameraSingleMovePosX;
        m_fCurCameraSingleMovePosX = tempPos.x;

        if (!m_sideScroll.cameraReady)
        {
            m_sideScroll.cameraReady = true;
        }
    }

    /// <summary>
    /// syncPos moves only when the target leaves a box of half-size Cube_x by Cube_z around it. For
    /// example, Cube_x 2, syncPos.x 0 and target x 3.5 give a new syncPos.x of 1.5.
    /// </summary>
    protected void CalSyncPosition(Vector3 targetPos)
    {
        // update x
        if (targetPos.x - syncPos.x > m_sideScroll.Cube_x)
        {
            syncPos.x = targetPos.x - m_sideScroll.Cube_x;
        }
        else if (targetPos.x - syncPos.x < -m_sideScroll.Cube_x)
        {
            syncPos.x = targetPos.x + m_sideScroll.Cube_x;
        }
        // update z
        if (targetPos.z - syncPos.z > m_sideScroll.Cube_z)
        {
            syncPos.z = targetPos.z - m_sideScroll.Cube_z;
        }
        else if (targetPos.z - syncPos.z < -m_sideScroll.Cube_z)
        {
            syncPos.z = targetPos.z + m_sideScroll.Cube_z;
        }
        // update y
        if (ECameraMoveType == CameraMoveType.FollowTarget)
        {
            if (targetPos.y - syncPos.y > m_sideScroll.Cube_y)
            {
                syncPos.y = targetPos.y - m_sideScroll.Cube_y;
            }
            else if (targetPos.y - syncPos.y < 0)
            {
                syncPos.y = targetPos.y;
            }
        }
        else
        {
            syncPos.y = targetPos.y;
        }
        // Axis mask
        if (syncPos.y < 0 && !yFree) syncPos.y = 0;
        if (FreezeAxisY) syncPos.y = 0;
    }

    protected void CheckCameraBoundH()
    {
        if (m_sideScroll.enableboundLeft && !xFree)
        {
            if (tempPos.x > BoundLeft)
            {
                tempPos.x = BoundLeft;
            }
        }
        if (m_sideScroll.enableboundRight && !xFree)
        {
            if (tempPos.x < BoundRight)
            {
                tempPos.x = BoundRight;
            }
        }
    }

    /// <summary>
    /// Like CheckCameraBoundH, but it tolerates an overshoot of up to 0.05. For example, with
    /// BoundLeft 10, an x of 10.03 is kept while 10.2 snaps to 10.
    /// </summary>
    protected void CheckCameraBoundHCute()
    {
        if (m_sideScroll.enableboundLeft && !xFree)
        {
            if (tempPos.x > BoundLeft)
            {
                if (Mathf.Abs(tempPos.x - BoundLeft) > 0.05f)
                    tempPos.x = BoundLeft;
            }
        }
        if (m_sideScroll.enableboundRight && !xFree)
        {
            if (tempPos.x < BoundRight)
            {
                if (Mathf.Abs(BoundRight - tempPos.x) > 0.05f)
                    tempPos.x = BoundRight;
            }
        }
    }

    public void SetBornPos(Vector3 position)
    {
        syncPos = position;
    }

    public void GetTargetPos(out Vector3 pos)
    {
        pos = tempPos;
    }

    public float GetOffSetX()
    {
        // Difference between the last two x values the correct methods stored. It is zero until
        // the camera moves.
        return m_fCurCameraSingleMovePosX - fPreCameraPosX;
    }

    public float GetCameraSingleMovePosX()
    {
        return m_fCurCameraSingleMovePosX;
    }

    /// <summary>
    /// Base placement is target plus (deltaX, height, cameraDistance). For example, target (4, 1,
    /// 0) with delatX 2, height 3 and cameraDistance -10 gives (6, 4, -10).
    /// </summary>
    public virtual Vector3 CulculateCameraPosOffset(Vector3 targetPos, float deltaX)
    {
        tempPos.x = targetPos.x + deltaX;
        tempPos.y = targetPos.y + m_sideScroll.height;
        tempPos.z = targetPos.z + m_sideScroll.cameraDistance;
        return tempPos;
    }

    /// <summary>
    /// Shifts the last desired position by the given amounts and clamps against every enabled
    /// bound, ignoring xFree and yFree. It writes the transform without updating the stored x used
    /// by GetOffSetX.
    /// </summary>
    public void SetCameraDeltaPos(float deltaX, float deltaZ)
    {
        tempPos.x -= deltaX;
        tempPos.z -= deltaZ;

        if (enableboundLeft)
        {
            if (tempPos.x >= BoundLeft)
            {
                tempPos.x = BoundLeft;
            }
        }

        if (enableboundRight)
        {
            if (tempPos.x <= BoundRight)
            {
                tempPos.x = BoundRight;
            }
        }

        if (enableboundFront)
        {
            if (tempPos.z <= BoundFront)
            {
                tempPos.z = BoundFront;
            }
        }

        if (enableboundBack)
        {
            if (tempPos.z >= BoundBack)
            {
                tempPos.z = BoundBack;
            }
        }

        if (enableboundUp)
        {
            if (tempPos.y >= BoundUp)
            {
                tempPos.y = BoundUp;
            }
        }

        m_Trans.position = tempPos;
    }

    public void EnableCameraAxis(bool xFree, bool yFree)
    {
        this.xFree = xFree;
        this.yFree = yFree;
    }

    /// <summary>
    /// Starts KeepOffset mode. The curve must hold values that scale vecPos over time, and later
    /// frames need a non-null target.
    /// </summary>
    public void SetMoveParam(Vector3 vecPos, float time, Keyframe[] keyFrameArray, bool yFree, bool xFree)
    {
        ECameraMoveType = CameraMoveType.KeepOffset;
        cameraStrategy.InitCurve(time, keyFrameArray);
        offset = vecPos;
        this.yFree = yFree;
        this.xFree = xFree;
    }

    /// <summary>
    /// Starts XYCurve mode with one curve per axis over the same duration. offset.z keeps whatever
    /// it held before.
    /// </summary>
    public void SetMoveXYParam(float x, float y, float time, Keyframe[] keyFrameArray1, Keyframe[] keyFrameArray2, bool yFree, bool xFree)
    {
        ECameraMoveType = CameraMoveType.XYCurve;
        cameraStrategy.InitCurve(time, keyFrameArray1);
        cameraStrategy1.InitCurve(time, keyFrameArray2);
        offset.x = x;
        offset.y = y;
        this.yFree = yFree;
        this.xFree = xFree;
    }

    /// <summary>
    /// Snaps the camera to the given point plus the assist offset without shake, clamped to every
    /// enabled bound.
    /// </summary>
    public void SetTargetPos(Vector3 targetPos)
    {
        syncPos = targetPos;
        CulculateCameraPosOffset(targetPos, m_sideScroll.delatX);
        tempPos += vecAssist;
        if (enableboundLeft)
        {
            if (tempPos.x >= BoundLeft)
            {
                tempPos.x = BoundLeft;
            }
        }

        if (enableboundRight)
        {
            if (tempPos.x <= BoundRight)
            {
                tempPos.x = BoundRight;
            }
        }

        if (enableboundFront)
        {
            if (tempPos.z <= BoundFront)
            {
                tempPos.z = BoundFront;
            }
        }

        if (enableboundBack)
        {
            if (tempPos.z >= BoundBack)
            {
                tempPos.z = BoundBack;
            }
        }

        if (enableboundUp)
        {
            if (tempPos.y >= BoundUp)
            {
                tempPos.y = BoundUp;
            }
        }

        m_Trans.position = tempPos;
    }

    public void SetPos(Vector3 vecPos)
    {
        syncPos = vecPos;
        CulculateCameraPosOffset(vecPos, m_sideScroll.delatX);
        // The stored x is taken before assist, shake and clamps are applied, so it can differ from
        // the x actually written.
        m_fCurCameraSingleMovePosX = tempPos.x;
        tempPos += vecAssist;
        tempPos += m_sideScroll.vecShackPos;
        if (enableboundLeft)
        {
            if (tempPos.x >= BoundLeft)
            {
                tempPos.x = BoundLeft;
            }
        }
        if (enableboundRight)
        {
            if (tempPos.x <= BoundRight)
            {
                tempPos.x = BoundRight;
            }
        }

        if (enableboundFront)
        {
            if (tempPos.z <= BoundFront)
            {
                tempPos.z = BoundFront;
            }
        }

        if (enableboundBack)
        {
            if (tempPos.z >= BoundBack)
            {
                tempPos.z = BoundBack;
            }
        }

        if (enableboundUp)
        {
            if (tempPos.y >= BoundUp)
            {
                tempPos.y = BoundUp;
            }
        }

        m_Trans.position = tempPos;
    }

    /// <summary>
    /// Snaps straight to the live target with no sideways offset, assist or shake, and leaves
    /// syncPos unchanged.
    /// </summary>
    public void MakeSmoothStep()
    {
        if (m_sideScroll.target)
        {
            CulculateCameraPosOffset(m_sideScroll.target.position, 0);
            if (enableboundLeft)
            {
                if (tempPos.x >= BoundLeft) tempPos.x = BoundLeft;
            }
            if (enableboundRight)
            {
                if (tempPos.x <= BoundRight) tempPos.x = BoundRight;
            }
            if (enableboundFront)
            {
                if (tempPos.z <= BoundFront) tempPos.z = BoundFront;
            }
            if (enableboundBack)
            {
                if (tempPos.z >= BoundBack) tempPos.z = BoundBack;
            }
            if (enableboundUp)
            {
                if (tempPos.y >= BoundUp) tempPos.y = BoundUp;
            }
            m_Trans.position = tempPos;
        }
    }

    public void ClearCameraControl()
    {
        ECameraMoveType = CameraMoveType.FollowTarget;
        xFree = false;
        yFree = false;
    }
}
