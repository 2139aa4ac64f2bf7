/*
 * Follows a target in full 3D for a rotating variant of the side-scroll camera. The camera is
 * offset along the target's own forward and right axes rather than world axes. Dead-zone tracking,
 * clamping and shake still come from the base class. The follow step skips smoothing while the
 * rotate component reports that it is turning.
 */
using UnityEngine;
public class CameraMoveCity3D : CameraMove
{
    Camera_SidescrollRotate m_sideScrollRotate;
    public CameraMoveCity3D(Camera_Sidescroll camera_Sidescroll) : base(camera_Sidescroll)
    {
        m_sideScroll = camera_Sidescroll;
        // The scroll component must be a Camera_SidescrollRotate. Otherwise this cast yields null,
        // and the overridden placement has no component to read.
        m_sideScrollRotate = camera_Sidescroll as Camera_SidescrollRotate;
        m_Trans = m_sideScroll.CurCamera != null ? m_sideScroll.CurCamera.transform : m_sideScroll.transform;
        cameraStrategy = new CameraCurveStrategy();
        cameraStrategy1 = new CameraCurveStrategy();
        yFree = false;
        xFree = false;
        syncPos = Vector3.zero;
    }

    /// <summary>
    /// The camera is placed at target + forward × cameraDistance + right × deltaX, with y set to
    /// target y plus height. For example, a target at the origin facing +z with distance -5 and
    /// deltaX 1 gives (1, height, -5). When there is no target, tempPos is left unchanged and the
    /// input is returned.
    /// </summary>
    public override Vector3 CulculateCameraPosOffset(Vector3 targetPos, float deltaX)
    {
        if (m_sideScrollRotate.target == null)
        {
            Debug.LogError("<CulculateCameraPosOffset> target is null");
            return targetPos;
        }
        // The axes come from the live target's rotation, while the position passed in is usually
        // the lagging syncPos.
        Vector3 dirX = m_sideScrollRotate.target.right;
        Vector3 dirZ = m_sideScrollRotate.target.forward;

        Vector3 targetPosX = dirX * deltaX;
        tempPos = targetPos + dirZ * m_sideScrollRotate.cameraDistance;
        tempPos = tempPos + targetPosX;
        tempPos.y = targetPos.y + m_sideScrollRotate.height;
        return tempPos;
    }

    protected override void FollowCameraMove()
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
            // While turning, the smoothing is skipped and the freshly rotated offset position is
            // written directly, so the camera turns with the target without lagging behind.
            if (((m_Trans.position - tempPos).magnitude > m_sideScroll.minDelta) && (!m_sideScrollRotate.isInTurning))
            {
                if (m_sideScroll.uniform)
                {
                    float fSign = Mathf.Sign(tempPos.x - m_Trans.position.x);
                    float fTimeBase = (0.06f / m_sideScroll.damping.x);
                    float movePosX = m_Trans.position.x + m_sideScroll.maxCameraSpeed.x * fTimeBase * fSign * DeltaTime;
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
                    tempPos.x = Mathf.SmoothDamp(m_Trans.position.x, tempPos.x, ref velocity.x, m_sideScroll.damping.x, m_sideScroll.maxCameraSpeed.x, DeltaTime);
                }
                tempPos.y = Mathf.SmoothDamp(m_Trans.position.y, tempPos.y, ref velocity.y, m_sideScroll.damping.y, m_sideScroll.maxCameraSpeed.y, DeltaTime);
                tempPos.z = Mathf.SmoothDamp(m_Trans.position.z, tempPos.z, ref velocity.z, m_sideScroll.damping.z, m_sideScroll.maxCameraSpeed.z, DeltaTime);
            }
            CameraPositionCorrect();
        }
    }
}
