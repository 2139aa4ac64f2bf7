/*
 * Drives Camera_Sidescroll through its follow, bounds, scripted moves, colour effect and parameter
 * calls, checking the pose it gives the model camera. Build makes the marker scene (x bounds 6 and
 * -6, z bounds -20 and 20), a player, the model camera and a scroll camera with an upper bound of
 * 10. Tests then either step frames or call At, which moves the player and places the camera at
 * once. With the fixture's values, the camera sits at distance -10 and height 2 and keeps the
 * target within 1 on x. On y it moves down at once but moves up only once the target is more than
 * 1.5 above.
 */
using UnityEngine;
using Xunit;

/// <summary>The side-scroll camera, as Camera_Sidescroll joins CameraMove, Bundle_Scene and TweenPingPong.</summary>
public class SidescrollTests : SceneTest
{
    Transform player;
    Camera model;
    Camera_Sidescroll scroll;

    Vector3 CameraPos { get { return model.transform.position; } }

    void Build(Vector3 playerPos, bool bounds = true, TweenPingPong tween = null)
    {
        Bundle();
        player = new GameObject("Player").transform;
        player.position = playerPos;
        model = ModelCamera();
        scroll = ScrollCamera<Camera_Sidescroll>(player, s =>
        {
            s.boundup = 10;
            s.ppTween = tween;
            // SetEnablebound(true) turns on the clamping to the marker limits that the Bounds test
            // checks.
            if (bounds)
                s.SetEnablebound(true);
        });
    }

    /// <summary>Moves the target and places the camera at once, as the follow computes it.</summary>
    Vector3 At(float x, float y, float z = 0)
    {
        player.position = new Vector3(x, y, z);
        // Places the camera without damping, so the results are exact and no frame needs to run.
        scroll.cameraMove.FollowCameraMoveImmediate();
        return CameraPos;
    }

    [Fact]
    public void FollowCamera_TrailsTheWalkingTargetBeyondTheDeadZoneAndStopsAtTheLeftBound()
    {
        Build(new Vector3(-2, 0, 0));
        // A target at -2 leaves the camera at -1, the edge of the 1-unit x dead zone.
        AssertNear(new Vector3(-1, 2, -10), CameraPos);
        // The player walks 4 units per second for three seconds, from -2 to 10. After one second
        // the camera trails at player x - 1, and by the end the left bound holds it at 6.
        for (int frame = 1; frame <= 180; frame++)
        {
            player.position += new Vector3(4f / 60, 0, 0);
            EngineLoop.RunFrame(Frame);
            if (frame == 60)
                AssertNear(new Vector3(player.position.x - 1, 2, -10), CameraPos);
        }
        AssertNear(new Vector3(6, 2, -10), CameraPos);

        player.position = new Vector3(10, 1, 0);
        // Rising to y 1 asks for camera y 3, within 1.5 of 2, so the camera stays put. At y 3 the
        // target is 5, and the camera rises to 5 - 1.5 = 3.5.
        Run(30);
        Assert.Equal(2f, CameraPos.y, 3);
        player.position = new Vector3(10, 3, 0);
        Run(60);
        Assert.Equal(3.5f, CameraPos.y, 2);
    }

    [Fact]
    public void ControlCalls_SetTargetsBoundsAndParameters()
    {
        Build(Vector3.zero);
        scroll.SetBackBoundH(2, 10);
        // The pair (2, 10) ends as (6, 6), while the reversed (10, 2) is kept as given.
        Assert.Equal((6f, 6f), (scroll.boundleft, scroll.boundright));
        scroll.SetBackBoundH(10, 2);
        Assert.Equal((10f, 2f), (scroll.boundleft, scroll.boundright));
        scroll.SetBackBoundV(-5, 5);
        scroll.SetBoundLeftCute(3);
        scroll.SetBoundRightCute(-3);
        scroll.SetBoundOffset(0.5f, 0.7f);
        Assert.Equal((3f, -3f, -5f, 5f, 0.5f, 0.7f), (scroll.boundleft, scroll.boundright, scroll.boundfront, scroll.boundback, scroll.leftBoundOffset, scroll.rightBoundOffset));
        scroll.SetBackBound(1, 2, 3, 4);
        Assert.Equal((1f, 2f, 3f, 4f), (scroll.boundleft, scroll.boundright, scroll.boundfront, scroll.boundback));

        scroll.SetEnablebound(false);
        scroll.SetCameraParam(-12, 3, 1.5f, new Vector3(0.2f, 0.2f, 0.2f), new Vector3(5, 5, 5));
        var other = new GameObject("Other").transform;
        other.position = new Vector3(20, 1, 0);
        scroll.SetCamerTarget(other, true);
        // With bounds off, switching to the new target snaps at once to 20 + 1.5, 1 + 3 and the
        // new distance -12.
        AssertNear(new Vector3(21.5f, 4, -12), CameraPos);
        scroll.cameraMove.FollowCameraMoveImmediate();
        other.position = new Vector3(23, 1, 0);
        scroll.cameraMove.FollowCameraMoveImmediate();
        Assert.Equal(23.5f, scroll.GetCameraSingleMovePosX(), 3);
        Assert.Equal(2f, scroll.GetOffSetX(), 3);

        scroll.SetCamerTargetNull();
        Assert.Null(scroll.target);
        Vector3 before = CameraPos;
        Run(5);
        AssertNear(before, CameraPos);

        scroll.SetCameraFocus(-8, 1, Vector3.one, Vector3.one);
        // A focus turns off the left and up bounds and turns on the bound offset, and ClearCamera
        // then drops cute mode.
        Assert.False(scroll.enableboundLeft || scroll.enableboundUp);
        Assert.True(scroll.enableBoundOffset);
        scroll._bCuteMode = true;
        scroll.ClearCamera();
        Assert.False(scroll._bCuteMode);
    }

    [Fact]
    public void ScriptedMoves_FollowTheCurvesUndampedThenReturnToFollowTarget()
    {
        Build(Vector3.zero, bounds: false);
        Run(1);
        var move = scroll.cameraMove;
        move.SetMoveParam(new Vector3(4, 1, 0), 1f, new[] { new Keyframe(0, 0), new Keyframe(1, 1) }, false, false);
        Run(15);
        // curve(0.25) = 0.15625: x moves 0.625, still inside the dead zone.
        AssertNear(new Vector3(0, 2.15625f, -10), CameraPos);
        Run(15);
        // Halfway through, the curve is 0.5, so x reaches 2 and the dead zone leaves the camera at
        // 1, while y is 2 + 0.5.
        AssertNear(new Vector3(1, 2.5f, -10), CameraPos);
        Run(32);
        // After the one-second move ends, the camera goes back to following its target.
        Assert.Equal(CameraMove.CameraMoveType.FollowTarget, move.ECameraMoveType);

        move.SetMoveXYParam(6, 2, 1f, new[] { new Keyframe(0, 0), new Keyframe(1, 1) }, new[] { new Keyframe(0, 1), new Keyframe(1, 1) }, false, false);
        Run(30);
        // At half time the x curve gives 6 × 0.5 = 3, less the dead zone 2, and the flat y curve
        // adds the full 2 on top of height 2.
        AssertNear(new Vector3(2, 4, -10), CameraPos);
        scroll.ClearCameraControl();
        Assert.Equal(CameraMove.CameraMoveType.FollowTarget, move.ECameraMoveType);
    }

    [Fact]
    public void DirectPlacement_SetsTheCameraFromEachCall()
    {
        Build(Vector3.zero);
        var move = scroll.cameraMove;
        scroll.delatX = 1;
        scroll.vecShackPos = new Vector3(0.5f, 0, 0);
        move.SetPos(new Vector3(1, 0, 0));
        // SetPos adds delatX 1 and the shake 0.5 to x (1 + 1 + 0.5), while the single-move x
        // leaves the shake out.
        AssertNear(new Vector3(2.5f, 2, -10), CameraPos);
        Assert.Equal(2f, move.GetCameraSingleMovePosX(), 3);
        move.SetTargetPos(new Vector3(10, 0, 0));
        AssertNear(new Vector3(6, 2, -10), CameraPos);
        move.SetCameraDeltaPos(1, 5);
        // The two values are taken off the current x and z: 6 - 1 and -10 - 5.
        AssertNear(new Vector3(5, 2, -15), CameraPos);
        move.MakeSmoothStep();
        AssertNear(new Vector3(0, 2, -10), CameraPos);
        AssertNear(new Vector3(5.5f, 2, -10), At(3, 0));
    }

    [Fact]
    public void ColourEffect_SetsTheMaterialAndClearsTheMainCameraTargetOnWhite()
    {
        Build(Vector3.zero);
        Run(1);
        Assert.Equal("Custom/ColourChange", scroll.matBlackWhite.shader.name);
        var red = new Color(1, 0, 0, 1);
        // SetColor returns true for a new colour and false when the same red is set again.
        Assert.True(scroll.SetColor(red));
        Assert.False(scroll.SetColor(red));
        scroll.ChangeSceneColour(0.5f);
        Assert.Equal(0.5f, scroll.matBlackWhite.GetFloat("_Float1"));

        model.targetTexture = RenderTexture.GetTemporary(8, 8, 0, default);
        Assert.True(scroll.SetColor(Color.white));
        // Setting white clears the model camera's target texture, and a later ChangeSceneColour
        // call leaves _Float1 at 0.5.
        Assert.Null(model.targetTexture);
        scroll.ChangeSceneColour(0.9f);
        Assert.Equal(0.5f, scroll.matBlackWhite.GetFloat("_Float1"));
    }

    [Fact]
    public void SceneCameras_DisablingOneCopiesTheSurvivorOntoModelCamera()
    {
        Build(Vector3.zero);
        scroll.GetComponent<Camera>().fieldOfView = 40;
        var second = ScrollCamera<Camera_Sidescroll>(player, s => s.GetComponent<Camera>().fieldOfView = 70);
        // Activating a second scene camera copies its field of view onto the model camera. A third
        // one, activated and then disabled, leaves 70 in place.
        Assert.Equal(70f, model.fieldOfView);
        Assert.Contains(second.GetComponent<Camera>(), Camera_Sidescroll.sceneCams);
        var third = ScrollCamera<Camera_Sidescroll>(player, s => s.GetComponent<Camera>().fieldOfView = 55);
        third.gameObject.SetActive(false);
        Assert.Equal(70f, model.fieldOfView);

        second.gameObject.SetActive(false);
        Assert.DoesNotContain(second.GetComponent<Camera>(), Camera_Sidescroll.sceneCams);
        Assert.Contains(scroll.GetComponent<Camera>(), Camera_Sidescroll.sceneCams);
        // Disabling the camera whose values the model holds removes it from sceneCams and copies
        // the remaining camera's 40 onto the model.
        Assert.Equal(40f, model.fieldOfView);
    }

    [Fact]
    public void BoundsMarkers_FeedTheCameraOrFallBack()
    {
        Build(Vector3.zero);
        Assert.Equal((6f, -6f, -20f, 20f), (scroll.boundleft, scroll.boundright, scroll.boundfront, scroll.boundback));
        // Clears the scene built so far, so the next bundle and cameras are built on their own.
        Dispose();

        var bundle = Bundle(without: "down", serializedBack: 7);
        Assert.Equal(7f, bundle.boundback);
        // With no down marker, the bundle keeps its serialized back bound 7 and the camera takes
        // it over.
        Assert.Equal(7f, ScrollCamera<Camera_Sidescroll>(null).boundback);
        Dispose();

        ModelCamera();
        var fallback = ScrollCamera<Camera_Sidescroll>(null, s => s.boundleft = 5);
        // With no bundle, the camera falls back to 0, 0, -20 and 20, overriding the inspector's
        // left bound of 5.
        Assert.Equal((0f, 0f, -20f, 20f), (fallback.boundleft, fallback.boundright, fallback.boundfront, fallback.boundback));
    }

    [Fact]
    public void AssistTween_PingPongsAndTheCameraAddsIt()
    {
        var go = Inactive("Tween");
        var tween = go.AddComponent<TweenPingPong>();
        tween.to = new Vector3(0, 1, 0);
        go.SetActive(true);
        Build(Vector3.zero, tween: tween);
        Run(30);
        // Half a second of ping-pong gives 0.5 on y, which the camera adds to its height 2.
        Assert.Equal(0.5f, tween.value.y, 3);
        AssertNear(new Vector3(0, 2.5f, -10), At(0, 0));
    }

    [Fact]
    public void DeadZone_XBothWaysAndYDownAtOnceButUpOnlyPastCubeY()
    {
        Build(new Vector3(0, 5, 0), bounds: false);
        scroll.SetCamerTarget(player, true);
        // On x the camera moves only when the target is more than 1 away, then stops 1 short of it
        // on either side: 3 - 1, then 0.5 + 1.
        Assert.Equal(0f, At(0.8f, 5).x, 4);
        Assert.Equal(2f, At(3, 5).x, 4);
        Assert.Equal(1.5f, At(0.5f, 5).x, 4);
        // On y it follows down at once to 4 + 2, ignores a rise to 5.4, and at 6 rises to 6 + 2 -
        // 1.5.
        Assert.Equal(6f, At(3, 4).y, 4);
        Assert.Equal(6f, At(3, 5.4f).y, 4);
        Assert.Equal(6.5f, At(3, 6).y, 4);
        // Below that, y stops at 2 until EnableCameraAxis(false, true) frees the y axis and the
        // camera reaches -3 + 2.
        Assert.Equal(2f, At(3, -3).y, 4);
        scroll.cameraMove.EnableCameraAxis(false, true);
        Assert.Equal(-1f, At(3, -3).y, 4);
    }

    [Fact]
    public void UniformStep_IsMaxSpeedTimesPointZeroSixOverDampingAndNeverPassesItsGoal()
    {
        Build(Vector3.zero, bounds: false);
        Run(1);
        scroll.damping = new Vector3(0.3f, 0.1f, 0.1f);
        player.position = new Vector3(6, 0, 0);
        Run(1);
        float x = CameraPos.x;
        // The first damped frame moves x by exactly 2/60 toward the goal 5.
        Assert.Equal(2f / 60, x, 4);
        // The new goal lies only 0.01 ahead, less than one step, and the camera lands on it
        // instead of passing it.
        player.position = new Vector3(x + 0.01f - 1, 0, 0);
        Run(1);
        Assert.Equal(x + 0.01f, CameraPos.x, 4);
    }

    [Fact]
    public void WithinMinDelta_TheCameraSitsOnItsSpotWithoutDamping()
    {
        Build(Vector3.zero, bounds: false);
        Run(1);
        scroll.minDelta = 5;
        player.position = new Vector3(4, 0, 0);
        Run(1);
        // The goal 4 - 1 = 3 is within minDelta 5, so the camera takes it in one frame.
        Assert.Equal(3f, CameraPos.x, 4);
    }

    [Fact]
    public void Bounds_ClampEverySideUnlessTheAxisIsFree()
    {
        Build(Vector3.zero);
        Assert.Equal(6f, At(20, 0).x);
        Assert.Equal(-6f, At(-20, 0).x);
        Assert.Equal(10f, At(0, 20).y);
        Assert.Equal(20f, At(0, 0, 40).z);
        Assert.Equal(-20f, At(0, 0, -40).z);
        scroll.cameraMove.EnableCameraAxis(true, true);
        AssertNear(new Vector3(19, 20.5f, -10.5f), At(20, 20));
    }

    [Fact]
    public void TimeScale_PausesOnlyTheDeltaTimeCamera()
    {
        Build(Vector3.zero, bounds: false);
        Run(1);
        Time.timeScale = 0;
        player.position = new Vector3(3, 0, 0);
        scroll.useDeltaTime = true;
        Run(10);
        // At time scale 0 the delta-time camera stays put, while the other mode still reaches 3 -
        // 1 within a second.
        Assert.Equal(0f, CameraPos.x, 4);
        scroll.useDeltaTime = false;
        Run(60);
        Assert.Equal(2f, CameraPos.x, 3);
    }

    [Fact]
    public void LockAndPause_StopTheFollowUntilLifted()
    {
        Build(Vector3.zero, bounds: false);
        Run(1);
        player.position = new Vector3(3, 0, 0);
        scroll.SetCameraLock(true);
        Run(30);
        // The lock and the pause each hold the camera at 0 for 30 frames. Once both are lifted,
        // half a second reaches the goal 2.
        Assert.Equal(0f, CameraPos.x);
        scroll.SetCameraLock(false);
        scroll.SetCameraPause(true);
        Run(30);
        Assert.Equal(0f, CameraPos.x);
        scroll.SetCameraPause(false);
        Run(30);
        Assert.Equal(2f, CameraPos.x, 3);
    }

    [Fact]
    public void RecordAndReset_RestoreTheSnapshotOrTheDefaults()
    {
        Build(Vector3.zero);
        scroll.ResetCameraParam();
        scroll.ResetCameraSpeedLimit();
        // Resetting before any RecordParam gives distance 16, height 0, zero damping and speed,
        // and turns off every bound flag and the speed limit.
        Assert.Equal((16f, 0f, Vector3.zero, Vector3.zero), (scroll.cameraDistance, scroll.height, scroll.damping, scroll.maxCameraSpeed));
        Assert.False(scroll.enableboundLeft || scroll.enableboundRight || scroll.enableboundFront || scroll.enableboundBack || scroll.enableboundUp || scroll.enableBoundOffset || scroll.limitCameraSpeed);

        scroll.SetCameraParam(-12, 3, 0, new Vector3(0.2f, 0.2f, 0.2f), new Vector3(5, 5, 5));
        scroll.SetEnablebound(true);
        scroll.limitCameraSpeed = true;
        scroll.RecordParam();
        scroll.SetCameraFocus(-30, 9, Vector3.one, Vector3.one);
        scroll.SetEnablebound(false);
        // The resets bring back the values stored by RecordParam, not the focus set after it.
        scroll.ResetEnablebound();
        Assert.True(scroll.enableboundLeft && scroll.enableboundUp);
        scroll.ResetCameraParam();
        scroll.ResetCameraSpeedLimit();
        Assert.Equal((-12f, 3f, new Vector3(0.2f, 0.2f, 0.2f), new Vector3(5, 5, 5)), (scroll.cameraDistance, scroll.height, scroll.damping, scroll.maxCameraSpeed));
        Assert.True(scroll.enableboundBack && scroll.limitCameraSpeed);
    }

    [Fact]
    public void TweenPingPong_BouncesOvershootBackAtBothEnds()
    {
        var go = Inactive("Tween");
        var tween = go.AddComponent<TweenPingPong>();
        tween.to = new Vector3(1, 0, 0);
        go.SetActive(true);
        EngineLoop.RunFrame(0.2f);
        Assert.Equal(0.8f, tween.value.x, 4);
        EngineLoop.RunFrame(0.9f);
        Assert.Equal(0.1f, tween.value.x, 4);
        // A step long enough to pass an end is turned back by the excess, so x reads 0.1 before
        // rising to 0.3.
        EngineLoop.RunFrame(0.2f);
        Assert.Equal(0.3f, tween.value.x, 4);
    }
}
