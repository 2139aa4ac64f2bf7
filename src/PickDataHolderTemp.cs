/*
 * Float counterpart of PickDataHolder, using the same layout of header, count-prefixed array with
 * per-slot flags, and optional render settings. Here the four bounds are Singles and each
 * PickInfoTemp stores a Vector3. Both headers are 24 bytes, so a stream of one kind read as the
 * other yields reinterpreted header values with no error at that point. renderSet is a
 * SelfRenderSet, so the trailing block matches PickDataHolder's exactly.
 */
using System;
using System.IO;
using UnityEngine;

public class PickDataHolderTemp : ScriptableObject
{
    public static readonly float PickX = 0.2f;
    public static readonly float PickY = 0.2f;

    public float m_fBoundLeft;
    public float m_fBoundRight;
    public float m_fBoundUp;
    public float m_fBoundDwon;
    public int uiXCount;
    public int uiYCount;
    public PickInfoTemp[] m_arrPickInfo;
    public SelfRenderSet renderSet;

    public bool Serialize(BinaryWriter writer)
    {
        writer.Write(m_fBoundLeft);
        writer.Write(m_fBoundRight);
        writer.Write(m_fBoundUp);
        writer.Write(m_fBoundDwon);
        writer.Write(uiXCount);
        writer.Write(uiYCount);
        int nCount = 0;
        if (m_arrPickInfo != null)
        {
            nCount = m_arrPickInfo.Length;
            writer.Write(nCount);
            // Two set slots write 2, then true and 13 bytes for each entry.
            for (int i = 0; i < nCount; ++i)
            {
                if (m_arrPickInfo[i] != null)
                {
                    writer.Write(true);
                    m_arrPickInfo[i].Serialize(writer);
                }
                else
                    writer.Write(false);
            }
        }
        else
        {
            // Writing -1 keeps a null array distinct from an empty one, which writes 0 and no
            // slots.
            writer.Write(-1);
        }

        if (renderSet != null)
        {
            writer.Write(true);
            renderSet.Serialize(writer);
        }
        else
        {
            writer.Write(false);
        }

        return true;
    }

    /// <summary>
    /// Must mirror Serialize. A count of -1 reads back a null array, and a false flag a null
    /// renderSet.
    /// </summary>
    public bool Deserialize(BinaryReader reader)
    {
        m_fBoundLeft = reader.ReadSingle();
        m_fBoundRight = reader.ReadSingle();
        m_fBoundUp = reader.ReadSingle();
        m_fBoundDwon = reader.ReadSingle();
        uiXCount = reader.ReadInt32();
        uiYCount = reader.ReadInt32();
        bool IsNonNull = false;
        int nCount = reader.ReadInt32();
        // A written 0 reads back as an empty array, not null.
        if (nCount != -1)
        {
            m_arrPickInfo = new PickInfoTemp[nCount];
            for (int i = 0; i < nCount; ++i)
            {
                IsNonNull = reader.ReadBoolean();
                if (IsNonNull)
                {
                    m_arrPickInfo[i] = new PickInfoTemp();
                    m_arrPickInfo[i].Deserialize(reader);
                }
            }
        }
        else
        {
            m_arrPickInfo = null;
        }
        IsNonNull = reader.ReadBoolean();
        if (IsNonNull)
        {
            renderSet = new SelfRenderSet();
            renderSet.Deserialize(reader);
        }
        else
        {
            renderSet = null;
        }
        return true;
    }
}

[Serializable]
public class PickInfoTemp
{
    public Vector3 vecPos = Vector3.zero;
    public bool bBlocked = false;

    /// <summary>
    /// Writes 13 bytes: three Singles and a one-byte bool.
    /// </summary>
    public virtual void Serialize(BinaryWriter bw)
    {
        bw.Write(vecPos.x);
        bw.Write(vecPos.y);
        bw.Write(vecPos.z);
        bw.Write(bBlocked);
    }

    public virtual void Deserialize(BinaryReader br)
    {
        vecPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        bBlocked = br.ReadBoolean();
    }
}

/// <summary>
/// Has the same fields and byte layout as SelfRenderSet, but nothing shown here reads or writes it.
/// </summary>
[Serializable]
public class SelfRenderSetTemp
{
    public bool fog = false;
    public Color fogColor = Color.gray;
    public FogMode fogMode = FogMode.ExponentialSquared;
    public float fogDensity = 0.01f;
    public float fogStartDistance = 0.0f;
    public float fogEndDistance = 300.0f;
    public Color ambientLight = Color.grey;
    public Material skybox = null;
    public float haloStrength = 0.5f;
    public float flareStrength = 1f;
    public float flareFadeSpeed = 3f;

    /// <summary>
    /// Halo and flare values are kept but not pushed into RenderSettings.
    /// </summary>
    public void SetParam()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.skybox = skybox;
    }

    public virtual void Serialize(BinaryWriter bw)
    {
        bw.Write(fog);
        bw.Write(fogColor.r); bw.Write(fogColor.g); bw.Write(fogColor.b); bw.Write(fogColor.a);
        bw.Write((UInt16)fogMode);
        bw.Write(fogDensity);
        bw.Write(fogStartDistance);
        bw.Write(fogEndDistance);
        bw.Write(ambientLight.r); bw.Write(ambientLight.g); bw.Write(ambientLight.b); bw.Write(ambientLight.a);
        bw.Write(haloStrength);
        bw.Write(flareStrength);
        bw.Write(flareFadeSpeed);
    }

    /// <summary>
    /// Mirrors Serialize field by field. skybox keeps whatever this instance held before the call.
    /// </summary>
    public virtual void Deserialize(BinaryReader br)
    {
        fog = br.ReadBoolean();
        fogColor = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        fogMode = (FogMode)br.ReadUInt16();
        fogDensity = br.ReadSingle();
        fogStartDistance = br.ReadSingle();
        fogEndDistance = br.ReadSingle();
        ambientLight = new Color(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        haloStrength = br.ReadSingle();
        flareStrength = br.ReadSingle();
        flareFadeSpeed = br.ReadSingle();
    }

}
