/*
 * Drives CameraCustomDOF with a global volume under URP_VolumeManager, and PlanarReflect against a
 * game camera, then reads back the volume parameters, the camera data, the mirror camera named
 * PlanarReflectCamera and the global reflection texture. Helpers build each object inactive, add
 * and set its components and activate it last, so the component under test starts with its
 * settings already in place. The depth of field cases check what enabling turns on, how the focus
 * distance sets the gaussian range each frame, what disabling restores and how volume components
 * are looked up. The reflection cases check the mirrored pose and view matrix, the cameras that
 * are skipped, the texture size for each resolution scale and the clean-up on disable.
 */
using System;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

/// <summary>CameraCustomDOF with URP_VolumeManager, and PlanarReflect.</summary>
public class PostEffectTests : SceneTest
{
    /// <summary>
    /// A volume component type the profile does not hold at first, used for a lookup that misses.
    /// </summary>
    class Bloom : VolumeComponent { }

    DepthOfField dof;
    URP_VolumeManager manager;

    void GlobalVolume()
    {
        var go = Inactive("GlobalVolume");
        go.AddComponent<Volume>().profile = new VolumeProfile();
        // Kept so the tests can read the values the camera writes into the profile.
        dof = go.GetComponent<Volume>().profile.Add<DepthOfField>();
        manager = go.AddComponent<URP_VolumeManager>();
        go.SetActive(true);
    }

    /// <summary>
    /// postProcessing is the camera's setting before CameraCustomDOF starts; the tests expect it to
    /// be turned on while enabled and restored afterwards.
    /// </summary>
    static CameraCustomDOF DofCamera(Transform focus, bool postProcessing = false)
    {
        var go = Inactive("ModelCamera");
        go.AddComponent<Camera>();
        go.AddComponent<UniversalAdditionalCameraData>().renderPostProcessing = postProcessing;
        var custom = go.AddComponent<CameraCustomDOF>();
        custom.FocusOn = focus;
        go.SetActive(true);
        return custom;
    }

    static PlanarReflect Water(Action<PlanarReflect> inspector = null)
    {
        var go = Inactive("Water");
        // The water plane sits at y = 1, which the mirror assertions build on.
        go.transform.position = new Vector3(0, 1, 0);
        var reflect = go.AddComponent<PlanarReflect>();
        inspector?.Invoke(reflect);
        go.SetActive(true);
        return reflect;
    }

    static Camera GameCamera()
    {
        var go = new GameObject("GameCamera");
        // With the water at y = 1, this camera at y = 5 is expected to mirror to y = 2 × 1 − 5 =
        // −3.
        go.transform.position = new Vector3(0, 5, -10);
        return go.AddComponent<Camera>();
    }

    static Camera Mirror()
    {
        // Found by name, so null means no mirror camera exists at that moment.
        return GameObject.Find("PlanarReflectCamera")?.GetComponent<Camera>();
    }

    [Fact]
    public void DepthOfField_FocusesOnTheTargetWhileEnabledAndSwitchesOffOnDisable()
    {
        GlobalVolume();
        // Switched off first to show that enabling the camera turns the component back on.
        dof.active = false;
        var focus = new GameObject("Focus").transform;
        focus.position = new Vector3(0, 0, 12);
        var custom = DofCamera(focus);
        var data = custom.GetComponent<UniversalAdditionalCameraData>();
        // These hold right after activation, before any frame runs.
        Assert.True(dof.active && dof.gaussianStart.overrideState && dof.gaussianEnd.overrideState);
        Assert.True(data.renderPostProcessing && data.requiresDepthTexture);

        Run(1);
        // The camera sits at the origin and the focus 12 units ahead, so the start is 12 and the
        // end 5 beyond it; moving the focus to 20 gives an end of 25.
        Assert.Equal(12f, dof.gaussianStart.value, 3);
        Assert.Equal(17f, dof.gaussianEnd.value, 3);
        focus.position = new Vector3(0, 0, 20);
        Run(1);
        Assert.Equal(25f, dof.gaussianEnd.value, 3);

        // The camera began without post processing, and the depth flag comes back as the pipeline
        // asset's, false here.
        custom.enabled = false;
        Assert.False(dof.active || data.renderPostProcessing || data.requiresDepthTexture);

        var first = manager;
        // A second volume leaves the first manager as the instance, and its own new manager
        // compares equal to null.
        GlobalVolume();
        Assert.Same(first, URP_VolumeManager.instance);
        Assert.True(manager == null);
        custom.SendMessage("OnDrawGizmosSelected");
    }

    [Fact]
    public void DepthOfField_DisableRestoresPostProcessingAndTakesDepthFromThePipeline()
    {
        GlobalVolume();
        var custom = DofCamera(null, postProcessing: true);
        var data = custom.GetComponent<UniversalAdditionalCameraData>();
        // The pipeline flag is true while disabling and false afterwards, so a true result shows
        // it was read during disable.
        UniversalRenderPipeline.asset.supportsCameraDepthTexture = true;
        custom.gameObject.SetActive(false);
        UniversalRenderPipeline.asset.supportsCameraDepthTexture = false;
        Assert.True(data.renderPostProcessing && data.requiresDepthTexture);
    }

    [Fact]
    public void GetVolumeComp_CachesByNameAndDoesNotCacheAMiss()
    {
        GlobalVolume();
        Assert.Same(dof, manager.GetVolumeComp<DepthOfField>("Depth of Field"));
        // After the profile is emptied the same component still comes back, so the first hit was
        // cached under its name.
        manager.GlobalVolume.profile.components.Clear();
        Assert.Same(dof, manager.GetVolumeComp<DepthOfField>("Depth of Field"));
        // A miss gives null and is not cached: once a Bloom is added, the same name finds it.
        Assert.Null(manager.GetVolumeComp<Bloom>("Bloom"));
        var bloom = manager.GlobalVolume.profile.Add<Bloom>();
        Assert.Same(bloom, manager.GetVolumeComp<Bloom>("Bloom"));
    }

    [Fact]
    public void PlanarReflection_RendersAMirroredCameraIntoTheGlobalTexture()
    {
        // Only layer 4 is reflected, which the mirror camera's culling mask must match.
        Water(r => r.planarRelectSettings.reflectLayers = 1 << 4);
        var cam = GameCamera();
        Run(1);
        var mirror = Mirror();
        Assert.False(mirror.enabled);
        AssertNear(new Vector3(0, -3, -10), mirror.transform.position);
        Assert.Equal(1 << 4, mirror.cullingMask);
        // Mirror in the plane y = 1 + clipPlaneOffset 0.07.
        Matrix4x4 reflection = Matrix4x4.identity;
        // m13 = 2 × 1.07 = 2.14 sends y to 2.14 − y; the expected view is the game camera's view
        // applied after this reflection.
        reflection.m11 = -1;
        reflection.m13 = 2.14f;
        Matrix4x4 expected = cam.worldToCameraMatrix * reflection;
        for (int row = 0; row < 4; row++)
            for (int column = 0; column < 4; column++)
                Assert.Equal(expected.GetRow(row)[column], mirror.worldToCameraMatrix.GetRow(row)[column], 4);
        // The mirror's target texture is also published as a global shader texture under
        // planarReflectTexID.
        var texture = (RenderTexture)Shader.GetGlobalTexture(PlanarReflect.planarReflectTexID);
        Assert.Same(mirror.targetTexture, texture);
        // The default settings give 1280 × 720, two thirds of the 1920 × 1080 that Full gives.
        Assert.Equal((1280, 720), (texture.width, texture.height));
        // GL.invertCulling is expected false once the frame is done, whatever the mirrored render
        // set it to.
        Assert.False(GL.invertCulling);
    }

    [Fact]
    public void PlanarReflection_SkipsReflectionPreviewOverlayAndOrthographicCameras_AndTheGlobalSwitch()
    {
        Water();
        var cam = GameCamera();
        var data = cam.GetUniversalAdditionalCameraData();
        // Each case makes the camera, or the global flag, one the reflection must skip; the loop
        // restores every setting before the next case.
        Action[] skips =
        {
            () => cam.orthographic = true,
            () => cam.cameraType = CameraType.Reflection,
            () => cam.cameraType = CameraType.Preview,
            () => data.renderType = CameraRenderType.Overlay,
            () => PlanarReflect.isPlanarReflectEnable = false,
        };
        foreach (Action skip in skips)
        {
            skip();
            Run(1);
            Assert.Null(Mirror());
            cam.orthographic = false;
            cam.cameraType = CameraType.Game;
            data.renderType = CameraRenderType.Base;
            PlanarReflect.isPlanarReflectEnable = true;
        }
        // With every setting back to normal the mirror appears, so each earlier skip came from its
        // change alone.
        Run(1);
        Assert.NotNull(Mirror());
    }

    [Fact]
    public void PlanarReflection_TextureSizeFollowsTheResolutionScale()
    {
        var reflect = Water();
        GameCamera();
        (PlanarReflect.ResolutionScale, int, int)[] sizes =
        {
            (PlanarReflect.ResolutionScale.Full, 1920, 1080),
            (PlanarReflect.ResolutionScale.Middle, 960, 540),
            (PlanarReflect.ResolutionScale.Low, 639, 359),
            (PlanarReflect.ResolutionScale.VeryLow, 480, 270),
        };
        foreach (var (scale, width, height) in sizes)
        {
            // Disabled and re-enabled around the change so the new scale is applied when the
            // texture is set up again.
            reflect.enabled = false;
            reflect.planarRelectSettings.resolutionScale = scale;
            reflect.enabled = true;
            Run(1);
            Assert.Equal((width, height), (Mirror().targetTexture.width, Mirror().targetTexture.height));
        }
    }

    [Fact]
    public void PlanarReflection_CleanUpDestroysTheCameraReleasesTheTextureAndStops()
    {
        var reflect = Water();
        GameCamera();
        Run(1);
        var mirror = Mirror();
        var texture = mirror.targetTexture;
        // Disabling destroys the mirror camera at once and releases its texture, so a request with
        // the same 1280 × 720, depth 16, HDR description gets that texture back from the stub's
        // pool.
        reflect.enabled = false;
        Assert.True(mirror == null);
        Assert.Same(texture, RenderTexture.GetTemporary(1280, 720, 16, GraphicsFormatUtility.GetGraphicsFormat(RenderTextureFormat.DefaultHDR, true)));
        // A frame after disabling creates no new mirror.
        Run(1);
        Assert.Null(Mirror());
    }
}
