/*
 * A Camera_Sidescroll that builds a CameraMoveCity3D helper. It can also set the yaw of the camera
 * returned by CurCamera, either to a given angle or opposite the target's forward direction.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Camera_SidescrollRotate : Camera_Sidescroll
{
    public bool isInTurning;
    public Vector3 side = -Vector3.forward;

    /// <summary>
    /// Repeats the base defaults and the Bundlescene bound lookup instead of calling the base
    /// method.
    /// </summary>
    protected override void InitParameter()
    {
        cameraMove = new CameraMoveCity3D(this);

        lastPosition = cameraMove.m_Trans.position;

        damping = new Vector3(0.1f, 0.1f, 0.1f);
        maxCameraSpeed = new Vector3(10f, 10f, 10f);
        uniform = true;
        minDelta = 0.001f;
        enableBoundOffset = true;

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

    /// <summary>
    /// Keeps pitch and roll, applies the yaw to CurCamera and this transform alike, then calls
    /// FollowCameraMoveImmediate.
    /// </summary>
    public void ResetCameraAngleY(float angleY)
    {
        if (CurCamera == null)
            return;

        var cam_angle = new Vector3(CurCamera.transform.eulerAngles.x, angleY, CurCamera.transform.eulerAngles.z);
        CurCamera.transform.eulerAngles = cam_angle;
        transform.eulerAngles = cam_angle;
        cameraMove.FollowCameraMoveImmediate();
    }

    public void TurningCameraLookAt()
    {
        var camTrans = CurCamera.transform;
        var eulerAngle = camTrans.eulerAngles;
        // Only the yaw of this rotation is used. The method needs both target and CurCamera to be
        // set.
        var r = Quaternion.LookRotation(-target.forward, Vector3.up);

        camTrans.rotation = Quaternion.Euler(eulerAngle.x, r.eulerAngles.y, eulerAngle.z);
    }
}
