/*
 * Writes pick data objects to a temporary file with their Serialize methods, reads them back into
 * fresh objects with Deserialize, and checks the fields that come back. Where a render set is read
 * back, SetParam is called and RenderSettings is checked to hold its values. xUnit builds a new
 * instance for each test, so each test gets its own file name from a new Guid, and Dispose deletes
 * that file afterwards. Write and Read each wrap one pass in a using block, so the writer is
 * flushed and closed before the reader opens the same path.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The pick data files, written and read back through a file.</summary>
public class PickDataTests : IDisposable
{
    readonly string file = Path.Combine(Path.GetTempPath(), "pickdata-" + Guid.NewGuid() + ".bytes");

    void Write(Action<BinaryWriter> serialize)
    {
        using (var writer = new BinaryWriter(File.Create(file)))
            serialize(writer);
    }

    void Read(Action<BinaryReader> deserialize)
    {
        using (var reader = new BinaryReader(File.OpenRead(file)))
            deserialize(reader);
    }

    /// <summary>
    /// Every field here differs from the stub's RenderSettings defaults, so SetParam has to write
    /// each one for the asserts to pass.
    /// </summary>
    static SelfRenderSet RedLinearFog()
    {
        return new SelfRenderSet { fog = true, fogColor = new Color(1, 0, 0, 1), fogMode = FogMode.Linear, fogDensity = 0.2f, fogStartDistance = 5, fogEndDistance = 50, ambientLight = new Color(0.1f, 0.2f, 0.3f, 1) };
    }

    public void Dispose()
    {
        File.Delete(file);
    }

    [Fact]
    public void PickDataHolder_RoundTripsThroughAFileAndAppliesItsRenderSet()
    {
        var holder = new PickDataHolder { m_nBoundLeft = -100, m_nBoundRight = 100, m_nBoundUp = 50, m_nBoundDwon = -50, uiXCount = 3, uiYCount = 2, renderSet = RedLinearFog() };
        // The null middle entry checks that a missing pick entry survives as null; the asserts
        // compare vecPos components with long values.
        holder.m_arrPickInfo = new[] { new PickInfo { vecPos = new SVector(1000, 2000, 3000) }, null, new PickInfo { vecPos = new SVector(-5, 0, 7), bBlocked = true } };
        Write(w => holder.Serialize(w));
        var loaded = new PickDataHolder();
        Read(r => loaded.Deserialize(r));

        Assert.Equal((-100, 100, 50, -50, 3, 2), (loaded.m_nBoundLeft, loaded.m_nBoundRight, loaded.m_nBoundUp, loaded.m_nBoundDwon, loaded.uiXCount, loaded.uiYCount));
        Assert.Equal(3, loaded.m_arrPickInfo.Length);
        Assert.Equal((1000L, 2000L, 3000L, false), (loaded.m_arrPickInfo[0].vecPos.x, loaded.m_arrPickInfo[0].vecPos.y, loaded.m_arrPickInfo[0].vecPos.z, loaded.m_arrPickInfo[0].bBlocked));
        Assert.Null(loaded.m_arrPickInfo[1]);
        Assert.Equal((-5L, 7L, true), (loaded.m_arrPickInfo[2].vecPos.x, loaded.m_arrPickInfo[2].vecPos.z, loaded.m_arrPickInfo[2].bBlocked));

        // Applying the loaded set rather than the original shows the fog values came through the
        // file.
        loaded.renderSet.SetParam();
        Assert.Equal((true, new Color(1, 0, 0, 1), FogMode.Linear, 0.2f, 5f, 50f), (RenderSettings.fog, RenderSettings.fogColor, RenderSettings.fogMode, RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1), RenderSettings.ambientLight);
    }

    [Fact]
    public void PickDataHolderTemp_RoundTripsFloatBoundsAndThirteenByteEntries()
    {
        var holder = new PickDataHolderTemp { m_fBoundLeft = -1.5f, m_fBoundRight = 2.25f, m_fBoundUp = 3, m_fBoundDwon = -4, uiXCount = 2, uiYCount = 1 };
        // The second entry is default-constructed, so its bBlocked reads back false.
        holder.m_arrPickInfo = new[] { new PickInfoTemp { vecPos = new Vector3(0.2f, 0.4f, 0.6f), bBlocked = true }, new PickInfoTemp() };
        Write(w => holder.Serialize(w));
        // 4 bounds, 2 counts and the entry count, then a flag and 13 bytes an entry, then the render set flag.
        Assert.Equal(28 + 2 * 14 + 1, new FileInfo(file).Length);
        var loaded = new PickDataHolderTemp();
        Read(r => loaded.Deserialize(r));

        Assert.Equal((-1.5f, 2.25f, 3f, -4f, 2, 1), (loaded.m_fBoundLeft, loaded.m_fBoundRight, loaded.m_fBoundUp, loaded.m_fBoundDwon, loaded.uiXCount, loaded.uiYCount));
        Assert.Equal((0.2f, 0.4f, 0.6f, true), (loaded.m_arrPickInfo[0].vecPos.x, loaded.m_arrPickInfo[0].vecPos.y, loaded.m_arrPickInfo[0].vecPos.z, loaded.m_arrPickInfo[0].bBlocked));
        Assert.False(loaded.m_arrPickInfo[1].bBlocked);
        // No render set was given, so only its flag is read and renderSet stays null.
        Assert.Null(loaded.renderSet);
    }

    [Fact]
    public void SelfRenderSetTemp_RoundTripsAndApplies()
    {
        // The remaining fields keep the class's own defaults and are not asserted.
        var set = new SelfRenderSetTemp { fog = true, fogColor = new Color(0, 1, 0, 1), fogMode = FogMode.Exponential, fogEndDistance = 80 };
        Write(w => set.Serialize(w));
        var loaded = new SelfRenderSetTemp();
        Read(r => loaded.Deserialize(r));
        loaded.SetParam();
        Assert.Equal((true, new Color(0, 1, 0, 1), FogMode.Exponential, 80f), (RenderSettings.fog, RenderSettings.fogColor, RenderSettings.fogMode, RenderSettings.fogEndDistance));
    }

    [Fact]
    public void NullArrayAndMissingRenderSet_ReadBackAsNull()
    {
        // A default holder has a null array and no render set; the target starts with both filled,
        // so the asserts show Deserialize overwrites them with null.
        Write(w => new PickDataHolder().Serialize(w));
        var loaded = new PickDataHolder { m_arrPickInfo = new PickInfo[2], renderSet = RedLinearFog() };
        Read(r => loaded.Deserialize(r));
        Assert.Null(loaded.m_arrPickInfo);
        Assert.Null(loaded.renderSet);

        Write(w => new PickDataHolderTemp().Serialize(w));
        var loadedTemp = new PickDataHolderTemp { m_arrPickInfo = new PickInfoTemp[1], renderSet = RedLinearFog() };
        Read(r => loadedTemp.Deserialize(r));
        Assert.Null(loadedTemp.m_arrPickInfo);
        Assert.Null(loadedTemp.renderSet);
    }

    [Fact]
    public void CutShortFile_Throws()
    {
        // An entry and a render set are included so the file has data to cut into.
        var holder = new PickDataHolder { m_arrPickInfo = new[] { new PickInfo() }, renderSet = new SelfRenderSet() };
        Write(w => holder.Serialize(w));
        // OpenWrite does not truncate, and SetLength then removes the last 10 bytes in place.
        using (var stream = File.OpenWrite(file))
            stream.SetLength(stream.Length - 10);
        // BinaryReader throws EndOfStreamException when a read runs past the new end; Deserialize
        // is expected to let it through.
        Assert.Throws<EndOfStreamException>(() => Read(r => new PickDataHolder().Deserialize(r)));
    }
}
