/*
 * Keeps a static registry of the MeshRenderers on objects carrying this component, so that
 * OnSwitchMeshRenderers can enable or disable all of them at once. Entries join in Start and leave
 * in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawClearDepthMesh : MonoBehaviour
{
    private void Start()
    {
        m_MeshRenderer = GetComponent<MeshRenderer>();
        if (m_MeshRenderer != null)
        {
            meshRenderers.Add(m_MeshRenderer);
        }

    }

    private void OnDestroy()
    {
        meshRenderers.Remove(m_MeshRenderer);
    }

    public static void OnSwitchMeshRenderers(bool isEnable)
    {
        for (int i = 0; i < meshRenderers.Count; i++)
        {
            if (meshRenderers[i] != null)
            {
                meshRenderers[i].enabled = isEnable;
            }
        }
    }

    private MeshRenderer m_MeshRenderer = null;
    private static List<MeshRenderer> meshRenderers = new List<MeshRenderer>();

}
