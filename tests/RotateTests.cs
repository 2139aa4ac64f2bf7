/*
 * Checks how the rotating side-scroll camera places and turns the main-tagged model camera around
 * a player at (3, 0, 5), comparing the model camera's pose after stepped frames or direct calls.
 */
using UnityEngine;
using Xunit;

/// <summary>Camera_SidescrollRotate with CameraMoveCity3D.</summary>
public class RotateTests : SceneTest
{
    Transform target;
    Camera model;
    Camera_SidescrollRotate rotate;

    void Build()
    {
        target = new GameObject("Player").transform;
        target.position = new Vector3(3, 0, 5);
        model = ModelCamera();
        rotate = ScrollCamera<Camera_SidescrollRotate>(target, s =>
        {
            // A zero dead zone puts the camera at fixed offsets from the target. With delatX 2,
            // height 1.5 and the fixture's distance -10, the first frame gives (5, 1.5, -5).
            s.Cube_x = s.Cube_y = s.Cube_z = 0;
            s.delatX = 2;
            s.height = 1.5f;
        });
        Run(1);
    }

    [Fact]
    public void RotatingCamera_SitsAlongTheTargetsOwnAxes()
    {
        Build();
        AssertNear(new Vector3(5, 1.5f, -5), model.transform.position);
        target.eulerAngles = new Vector3(0, 90, 0);
        rotate.isInTurning = true;
        Run(1);
        // forward is +x and right is -z: 3 - 10 along x, 5 - 2 along z.
        AssertNear(new Vector3(-7, 1.5f, 3), model.transform.position);
    }

    [Fact]
    public void OutsideATurn_TheCameraEasesToItsSpot()
    {
        Build();
        target.eulerAngles = new Vector3(0, 90, 0);
        Run(1);
        // Without isInTurning, one frame only eases x from 5 to 4.9, and 150 more frames reach the
        // turned spot.
        Assert.Equal(4.9f, model.transform.position.x, 3);
        Run(150);
        AssertNear(new Vector3(-7, 1.5f, 3), model.transform.position);
    }

    [Fact]
    public void ResetCameraAngleY_ReplacesOnlyTheYawAndSnaps_TurningLookAtFacesBack()
    {
        Build();
        model.transform.eulerAngles = new Vector3(10, 0, 5);
        target.position = new Vector3(8, 0, 5);
        rotate.ResetCameraAngleY(45);
        // Only the yaw changes, on both the model and the scroll camera, while pitch 10 and roll 5
        // stay. The position snaps at once to the new target x 8 plus delatX 2.
        AssertNear(new Vector3(10, 45, 5), model.transform.eulerAngles);
        AssertNear(new Vector3(10, 45, 5), rotate.transform.eulerAngles);
        AssertNear(new Vector3(10, 1.5f, -5), model.transform.position);

        target.eulerAngles = new Vector3(0, 90, 0);
        rotate.TurningCameraLookAt();
        // With the target yawed 90, the model camera is turned to 90 + 180.
        AssertNear(new Vector3(10, 270, 5), model.transform.eulerAngles);
    }
}
