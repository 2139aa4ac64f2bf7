/*
 * Shows one expression at a time among the direct children whose names start with face_. The
 * chosen mesh stays on the object's own layer and the rest move to the layer named Hide. Turning
 * the static switch off restores every face on every handler, inactive ones included. Turning it
 * back on re-enables per-handler selection.
 */
using System.Collections.Generic;
using UnityEngine;

public class FaceAnimationHandler : MonoBehaviour
{
    const string faceName = "face_";
    List<SkinnedMeshRenderer> faces = new List<SkinnedMeshRenderer>();
    [SerializeField] private bool optExpression = true;
    public bool bOptExpression { get { return optExpression; } set { optExpression = value; } }

    private static bool globalFaceOptEnable = true;

    public static bool GlobalFaceOptEnable
    {
        get
        {
            return globalFaceOptEnable;
        }
        set
        {
            if (globalFaceOptEnable != value)
            {
                globalFaceOptEnable = value;
                // 全局同步到所有角色
                var holders = FindObjectsOfType<FaceAnimationHandler>(true);
                for (int i = 0; i < holders.Length; i++)
                {
                    if (!value)
                    {
                        holders[i].StopExpressionChange();
                    }
                    else
                    {
                        holders[i].optExpression = true;
                    }
                }
            }
        }
    }
    private void Start()
    {
        faces.Clear();
        // Child order fixes the indices OnExpressionChange uses. A child without a
        // SkinnedMeshRenderer adds a null slot, which the loops skip.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.name.StartsWith(faceName))
            {
                faces.Add(child.GetComponent<SkinnedMeshRenderer>());
            }
        }

        hideLayerID = LayerMask.NameToLayer("Hide");
        defaultLayerID = gameObject.layer;
    }

    int defaultLayerID;
    int hideLayerID;
    void OnExpressionChange(int faceID)
    {
        // While the global switch is off, calls are ignored, so faces stay as StopExpressionChange
        // left them.
        if (faces == null || !GlobalFaceOptEnable) return;

        for (int i = 0; i < faces.Count; i++)
        {
            if (faces[i] != null)
            {
                if (optExpression)
                {
                    // faceID counts from 1. With three faces, faceID 2 keeps faces[1] visible and
                    // hides the others, while 0 or 4 hides all three.
                    faces[i].gameObject.layer = (i == faceID - 1 ? defaultLayerID : hideLayerID);
                }
                else
                {
                    // 全显示
                    faces[i].enabled = true;
                    faces[i].gameObject.layer = defaultLayerID;
                }

            }
        }
    }

    public void StopExpressionChange()
    {
        if (faces == null) return;
        optExpression = false;
        for (int i = 0; i < faces.Count; i++)
        {
            if (faces[i] != null)
            {
                faces[i].gameObject.layer = defaultLayerID;
                faces[i].enabled = true;
            }
        }
    }
}
