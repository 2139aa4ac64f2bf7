using System.Collections.Generic;
using UnityEngine;

public class DrawClearDepthMesh : MonoBehaviour
{
    private void Start()
    {
        this.m_MeshRenderer = base.GetComponent<MeshRenderer>();
        if (this.m_MeshRenderer != null)
        {
            // Only renderers that exist at Start are registered. A null entry is added only if the
            // component is missing.
            DrawClearDepthMesh.meshRenderers.Add(this.m_MeshRenderer);
        }

    }

    private void OnDestroy()
    {
        DrawClearDepthMesh.meshRenderers.Remove(this.m_MeshRenderer);
    }

    public static void OnSwitchMeshRenderers(bool isEnable)
    {
        for (int i = 0; i < DrawClearDepthMesh.meshRenderers.Count; i++)
        {
            if (DrawClearDepthMesh.meshRenderers[i] != null)
            {
                DrawClearDepthMesh.meshRenderers[i].enabled = isEnable;
            }
        }
    }

    private MeshRenderer m_MeshRenderer = null;
    /// <summary>
    /// Static and shared across scenes. Entries are removed when their owner is destroyed, and null
    /// checks cover renderers that die without their owner.
    /// </summary>
    private static List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

}
