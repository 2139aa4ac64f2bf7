/*
 * Builds characters whose three face renderers and hat start on one layer, then checks how
 * FaceAnimationHandler moves the faces between that layer and a hiding layer as expressions are
 * sent, stopped or turned off by a static switch. It also checks that a single static call
 * switches the MeshRenderers of every DrawClearDepthMesh together. Each object is built inactive,
 * given its children and components, then activated and passed through Run(1) before anything is
 * sent. Layers are read back as arrays in face order, so each expected array gives the layers of
 * face_1, face_2 and face_3.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>FaceAnimationHandler and DrawClearDepthMesh.</summary>
public class FaceAndDepthMeshTests : SceneTest
{
    const int CharacterLayer = 5;
    /// <summary>
    /// The layer a hidden face is expected to end up on; CharacterLayer is only the starting layer
    /// shared by every part.
    /// </summary>
    const int Hide = 8;

    /// <summary>A character with face_1, face_2, face_3 and a hat, after its first frame.</summary>
    static (FaceAnimationHandler, SkinnedMeshRenderer[], GameObject) Character()
    {
        // Inactive while the faces and hat are added, so the handler only starts up once all of
        // them exist.
        var go = Inactive("Character");
        go.layer = CharacterLayer;
        var faces = new SkinnedMeshRenderer[3];
        for (int i = 0; i < faces.Length; i++)
        {
            // Names run face_1 to face_3, so expression index 2 refers to faces[1].
            faces[i] = Child("face_" + (i + 1), go.transform).AddComponent<SkinnedMeshRenderer>();
            faces[i].gameObject.layer = CharacterLayer;
        }
        // The hat shares the layer but is not a face; the first test checks it keeps
        // CharacterLayer while faces are hidden.
        var hat = Child("hat", go.transform);
        hat.layer = CharacterLayer;
        var handler = go.AddComponent<FaceAnimationHandler>();
        go.SetActive(true);
        Run(1);
        return (handler, faces, hat);
    }

    static int[] Layers(SkinnedMeshRenderer[] faces)
    {
        return faces.Select(face => face.gameObject.layer).ToArray();
    }

    [Fact]
    public void Expressions_ShowTheChosenFaceAndHideTheOthers()
    {
        var (handler, faces, hat) = Character();
        handler.SendMessage("OnExpressionChange", 2);
        Assert.Equal(new[] { Hide, CharacterLayer, Hide }, Layers(faces));
        Assert.Equal(CharacterLayer, hat.layer);
        // Disabling a renderer before stopping checks that StopExpressionChange turns every face
        // back on as well as restoring its layer.
        faces[1].enabled = false;
        handler.StopExpressionChange();
        Assert.Equal(new[] { CharacterLayer, CharacterLayer, CharacterLayer }, Layers(faces));
        Assert.True(faces.All(face => face.enabled));
        Assert.False(handler.bOptExpression);
    }

    [Fact]
    public void FaceIndex_IsOneBasedAndOutOfRangeHidesAll()
    {
        var (handler, faces, _) = Character();
        handler.SendMessage("OnExpressionChange", 1);
        Assert.Equal(new[] { CharacterLayer, Hide, Hide }, Layers(faces));
        // Index 0 matches no face, so all three go to Hide.
        handler.SendMessage("OnExpressionChange", 0);
        Assert.Equal(new[] { Hide, Hide, Hide }, Layers(faces));
        // Index 3 would show face_3 alone, but the following 4 is past the last face and again
        // hides all three.
        handler.SendMessage("OnExpressionChange", 3);
        handler.SendMessage("OnExpressionChange", 4);
        Assert.Equal(new[] { Hide, Hide, Hide }, Layers(faces));
    }

    [Fact]
    public void GlobalSwitch_StopsEveryHandlerIncludingInactiveOnes()
    {
        var (handler, faces, _) = Character();
        var (asleep, asleepFaces, _) = Character();
        handler.SendMessage("OnExpressionChange", 1);
        asleep.SendMessage("OnExpressionChange", 1);
        // Deactivated after its expression is set, so the switch has to reach a handler that is
        // not active.
        asleep.gameObject.SetActive(false);

        // Turning the static flag off is expected to stop both handlers at once and put every face
        // back on CharacterLayer.
        FaceAnimationHandler.GlobalFaceOptEnable = false;
        Assert.False(handler.bOptExpression || asleep.bOptExpression);
        Assert.Equal(new[] { CharacterLayer, CharacterLayer, CharacterLayer }, Layers(asleepFaces));
        // While the switch is off, a new expression leaves all faces shown.
        handler.SendMessage("OnExpressionChange", 2);
        Assert.Equal(new[] { CharacterLayer, CharacterLayer, CharacterLayer }, Layers(faces));

        FaceAnimationHandler.GlobalFaceOptEnable = true;
        Assert.True(handler.bOptExpression && asleep.bOptExpression);
    }

    static MeshRenderer Ground(string name)
    {
        var go = Inactive(name);
        var renderer = go.AddComponent<MeshRenderer>();
        go.AddComponent<DrawClearDepthMesh>();
        go.SetActive(true);
        return renderer;
    }

    [Fact]
    public void ClearDepthMeshes_SwitchTogether()
    {
        var a = Ground("GroundA");
        var b = Ground("GroundB");
        Run(1);
        // One static call reaches the renderer of each live DrawClearDepthMesh.
        DrawClearDepthMesh.OnSwitchMeshRenderers(false);
        Assert.False(a.enabled || b.enabled);
        DrawClearDepthMesh.OnSwitchMeshRenderers(true);
        Assert.True(a.enabled && b.enabled);
    }

    [Fact]
    public void ClearDepthRegistry_DropsDestroyedOwnersAndSkipsDestroyedRenderers()
    {
        var a = Ground("GroundA");
        var b = Ground("GroundB");
        var c = Ground("GroundC");
        Run(1);
        // A loses only its DrawClearDepthMesh, so its renderer must stay enabled; B loses its
        // renderer, which the switch must pass over; C is untouched and goes off.
        Object.Destroy(a.GetComponent<DrawClearDepthMesh>());
        Object.Destroy(b);
        DrawClearDepthMesh.OnSwitchMeshRenderers(false);
        Assert.True(a.enabled);
        Assert.False(c.enabled);
    }
}
