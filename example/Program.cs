// The start: does the engine's part. It builds in code the scene that Unity would load, gives the
// components their inspector values, runs the frames and delivers the engine's callbacks.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

// Objects start inactive, so Awake and OnEnable see the inspector values once they are activated.
GameObject Inactive(string name)
{
    var go = new GameObject(name);
    go.SetActive(false);
    return go;
}

GameObject Child(string name, GameObject parent)
{
    var go = new GameObject(name);
    go.transform.parent = parent.transform;
    return go;
}

var bundle = Inactive("Bundlescene");
bundle.AddComponent<Bundle_Scene>();
(string name, Vector3 pos)[] markers = { ("left", new Vector3(6, 0, 0)), ("right", new Vector3(-6, 0, 0)), ("up", new Vector3(0, 0, -20)), ("down", new Vector3(0, 0, 20)) };
foreach (var marker in markers)
    Child(marker.name, bundle).transform.localPosition = marker.pos;
bundle.SetActive(true);

var volumeObj = Inactive("GlobalVolume");
volumeObj.AddComponent<Volume>().profile = new VolumeProfile();
volumeObj.GetComponent<Volume>().profile.Add<DepthOfField>();
volumeObj.AddComponent<URP_VolumeManager>();
volumeObj.SetActive(true);

var player = Inactive("Player");
player.transform.position = new Vector3(-2, 0, 0);
var faces = new SkinnedMeshRenderer[3];
for (int i = 0; i < faces.Length; i++)
    faces[i] = Child("face_" + (i + 1), player).AddComponent<SkinnedMeshRenderer>();
var faceHandler = player.AddComponent<FaceAnimationHandler>();
player.SetActive(true);

var modelCamera = Inactive("ModelCamera");
modelCamera.tag = "MainCamera";
modelCamera.AddComponent<Camera>();
modelCamera.AddComponent<CameraCustomDOF>().FocusOn = player.transform;
modelCamera.SetActive(true);

var sideCamera = Inactive("SideCamera");
sideCamera.AddComponent<Camera>();
var tween = sideCamera.AddComponent<TweenPingPong>();
tween.to = new Vector3(0, 0.1f, 0);
var scroll = sideCamera.AddComponent<Camera_Sidescroll>();
scroll.target = player.transform;
scroll.ppTween = tween;
scroll.cameraDistance = -10;
scroll.height = 2;
scroll.Cube_x = 1;
scroll.Cube_y = 1.5f;
scroll.Cube_z = 0.5f;
scroll.boundup = 10;
scroll.SetEnablebound(true);
sideCamera.SetActive(true);

var water = Inactive("Water");
water.transform.position = new Vector3(0, -1, 0);
water.AddComponent<PlanarReflect>();
water.SetActive(true);

var ground = Inactive("Ground");
var groundRenderer = ground.AddComponent<MeshRenderer>();
ground.AddComponent<DrawClearDepthMesh>();
ground.SetActive(true);

Console.WriteLine("frame  player                ModelCamera");
for (int frame = 1; frame <= 240; frame++)
{
    Vector3 p = player.transform.position;
    // Walks right for three seconds, then jumps for one.
    if (frame <= 180)
        p.x += 4f / 60;
    else
        p.y = 3f * (float)Math.Sin((frame - 180) * Math.PI / 60);
    player.transform.position = p;
    EngineLoop.RunFrame(1f / 60);
    if (frame % 30 == 0)
        Console.WriteLine($"{frame,5}  {player.transform.position,-20}  {modelCamera.transform.position}");
}

// The animation event and the editor's gizmo call reach the scripts by name.
faceHandler.SendMessage("OnExpressionChange", 2);
Console.WriteLine("OnExpressionChange 2: face layers " + string.Join(", ", Array.ConvertAll(faces, f => f.name + "=" + f.gameObject.layer)));
modelCamera.GetComponent<CameraCustomDOF>().SendMessage("OnDrawGizmosSelected");

DrawClearDepthMesh.OnSwitchMeshRenderers(false);
Console.WriteLine("OnSwitchMeshRenderers(false): ground renderer enabled = " + groundRenderer.enabled);

var dof = URP_VolumeManager.instance.GetVolumeComp<DepthOfField>("Depth of Field");
Console.WriteLine($"DepthOfField: active {dof.active}, gaussianStart {dof.gaussianStart.value:F2}, gaussianEnd {dof.gaussianEnd.value:F2}");

var reflection = GameObject.Find("PlanarReflectCamera");
var reflectTex = Shader.GetGlobalTexture(PlanarReflect.planarReflectTexID);
Console.WriteLine($"PlanarReflectCamera at {reflection.transform.position}, _PlanarReflectTex {reflectTex.width} x {reflectTex.height}");

var holder = new PickDataHolder { m_nBoundLeft = -100, m_nBoundRight = 100, m_nBoundUp = 50, m_nBoundDwon = -50, uiXCount = 3, uiYCount = 1 };
holder.m_arrPickInfo = new[] { new PickInfo { vecPos = new SVector(1000, 0, 0) }, null, new PickInfo { vecPos = new SVector(3000, 0, 0), bBlocked = true } };
holder.renderSet = new SelfRenderSet { fog = true, fogColor = new Color(1, 0, 0, 1), fogMode = FogMode.Linear };
string file = Path.Combine(Path.GetTempPath(), "pickdata.bytes");
using (var writer = new BinaryWriter(File.Create(file)))
    holder.Serialize(writer);
var loaded = new PickDataHolder();
using (var reader = new BinaryReader(File.OpenRead(file)))
    loaded.Deserialize(reader);
loaded.renderSet.SetParam();
int filled = Array.FindAll(loaded.m_arrPickInfo, info => info != null).Length;
Console.WriteLine($"PickDataHolder read back: {loaded.uiXCount} x {loaded.uiYCount}, {loaded.m_arrPickInfo.Length} slots, {filled} filled; RenderSettings.fog {RenderSettings.fog}, fogColor {RenderSettings.fogColor}, fogMode {RenderSettings.fogMode}");
File.Delete(file);
