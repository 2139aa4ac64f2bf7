/*
 * Shared fixture for the camera tests. Helpers build GameObjects and a marker scene, and Run
 * advances the engine a fixed 1/60 s per frame. Dispose, which xUnit calls after each test,
 * destroys every root object and restores the time scale and two static flags that tests change.
 * Test parallelization is turned off for the assembly because all tests share one scene and its
 * static state.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes the way the example does (inactive, inspector values, then active), runs frames,
/// and destroys everything it built afterwards, so the scripts' static state starts clean.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Sixty frames make one second, so per-frame amounts such as 4f / 60 in the tests add up to
    /// whole units per second.
    /// </summary>
    protected const float Frame = 1f / 60;

    protected static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    protected static GameObject Child(string name, Transform parent, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        return go;
    }

    protected static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
            EngineLoop.RunFrame(Frame);
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        // Compares the distance between the two vectors, not each component, against the
        // tolerance.
        Assert.True((expected - actual).magnitude < tolerance, $"expected {expected}, got {actual}");
    }

    protected static Camera ModelCamera()
    {
        var go = Inactive("ModelCamera");
        go.tag = "MainCamera";
        var camera = go.AddComponent<Camera>();
        go.SetActive(true);
        return camera;
    }

    /// <summary>"Bundlescene" with markers left 6, right -6, up -20 and down 20, less those named in `without`.</summary>
    protected static Bundle_Scene Bundle(string without = "", float serializedBack = 0)
    {
        var go = Inactive("Bundlescene");
        var bundle = go.AddComponent<Bundle_Scene>();
        bundle.boundback = serializedBack;
        (string, Vector3)[] markers = { ("left", new Vector3(6, 0, 0)), ("right", new Vector3(-6, 0, 0)), ("up", new Vector3(0, 0, -20)), ("down", new Vector3(0, 0, 20)) };
        // Leaves out only the marker whose name equals without, so any other value keeps all four.
        foreach (var (name, position) in markers)
            if (name != without)
                Child(name, go.transform, position);
        go.SetActive(true);
        return bundle;
    }

    /// <summary>A scroll camera following `target` with the example's inspector values.</summary>
    protected static T ScrollCamera<T>(Transform target, Action<T> inspector = null) where T : Camera_Sidescroll, new()
    {
        var go = Inactive("SideCamera");
        go.AddComponent<Camera>();
        var scroll = go.AddComponent<T>();
        scroll.target = target;
        scroll.cameraDistance = -10;
        scroll.height = 2;
        scroll.Cube_x = 1;
        scroll.Cube_y = 1.5f;
        scroll.Cube_z = 0.5f;
        // Runs after the fixture's defaults and before activation, so a test's settings override
        // them and are already set when the object becomes active.
        inspector?.Invoke(scroll);
        go.SetActive(true);
        return scroll;
    }

    public void Dispose()
    {
        // Passing true includes inactive objects. Only roots are destroyed because that takes
        // their children with them, and the check on transform skips objects already destroyed.
        foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>(true))
            if (transform && transform.parent == null)
                UnityEngine.Object.Destroy(transform.gameObject);
        Time.timeScale = 1f;
        FaceAnimationHandler.GlobalFaceOptEnable = true;
        PlanarReflect.isPlanarReflectEnable = true;
    }
}
