/*
 * Stores pick grid data in a ScriptableObject and reads and writes it in a fixed binary layout.
 * The stream holds six Int32 header values, then an Int32 count, then per slot a bool presence
 * flag followed, when true, by a PickInfo, and finally a presence flag and an optional
 * SelfRenderSet. Serialize and Deserialize must keep the same order, as must each nested pair.
 * SelfRenderSet can also push its fog, ambient and skybox values into RenderSettings.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public struct SVector
{
    private static SVector vecTemp = Zero;
    public SVector(long x, long y,long z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public long x;
    public long y;
    public long z;
    public static SVector Zero
    {
        get
        {
            SVector vecRet;
            vecRet.x = 0;
            vecRet.y = 0;
            vecRet.z = 0;
            return vecRet;
        }
    }
    /// <summary>
    /// Each axis is 1000, not 1.
    /// </summary>
    public static SVector One
    {
        get
        {
            SVector vecRet;
            vecRet.x = 1000;
            vecRet.y = 1000;
            vecRet.z = 1000;
            return vecRet;
        }
    }
}
public class PickDataHolder : ScriptableObject
{
    public static readonly int PickX = 200;
    public static readonly int PickY = 200;

    public int m_nBoundLeft;
    public int m_nBoundRight;
    public int m_nBoundUp;
    public int m_nBoundDwon;
    public int uiXCount;
    public int uiYCount;
    public PickInfo[] m_arrPickInfo;
    public SelfRenderSet renderSet;

    public bool Serialize(BinaryWriter writer)
    {
        writer.Write(m_nBoundLeft);
        writer.Write(m_nBoundRight);
        writer.Write(m_nBoundUp);
        writer.Write(m_nBoundDwon);
        writer.Write(uiXCount);
        writer.Write(uiYCount);
        // For three slots with the middle one null, this writes 3, then true and 25 bytes, then
        // false, then true and another 25 bytes.
        int nCount = 0;
        if (m_arrPickInfo != null)
        {
            nCount = m_arrPickInfo.Length;
            writer.Write(nCount);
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

        // Always returns true; write failures surface as exceptions from the BinaryWriter instead.
        return true;
    }

    public bool Deserialize(BinaryReader reader)
    {
        // A truncated stream makes BinaryReader throw EndOfStreamException partway, after the
        // fields read so far have already been overwritten.
        m_nBoundLeft = reader.ReadInt32();
        m_nBoundRight = reader.ReadInt32();
        m_nBoundUp = reader.ReadInt32();
        m_nBoundDwon = reader.ReadInt32();
        uiXCount = reader.ReadInt32();
        uiYCount = reader.ReadInt32();
        bool IsNonNull = false;
        // -1 stands for a null array. Any other negative count throws when the array is created.
        int nCount = reader.ReadInt32();
        if (nCount != -1)
        {
            m_arrPickInfo = new PickInfo[nCount];
            for (int i = 0; i < nCount; ++i)
            {
                // A false flag leaves the slot null, matching what Serialize wrote for a null
                // entry.
                IsNonNull = reader.ReadBoolean();
                if (IsNonNull)
                {
                    m_arrPickInfo[i] = new PickInfo();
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
public class PickInfo
{
    public SVector vecPos = SVector.Zero;
    public bool bBlocked = false;

    /// <summary>
    /// Writes 25 bytes: three Int64 coordinates and a one-byte bool.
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
        vecPos = new SVector(br.ReadInt64(), br.ReadInt64(), br.ReadInt64());
        bBlocked = br.ReadBoolean();
    }
}

[Serializable]
public class SelfRenderSet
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
    /// Applies fog, ambient light and skybox only. The halo and flare values are stored but not
    /// applied here.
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

    /// <summary>
    /// Writes 59 bytes: a bool, the fog colour as four floats, the fog mode narrowed to UInt16,
    /// three fog floats, the ambient colour, and the three halo and flare floats. skybox is not
    /// written, so the fresh instance Deserialize fills keeps a null skybox.
    /// </summary>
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
