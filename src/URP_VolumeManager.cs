/*
 * Keeps one persistent object whose Volume component is looked up on demand. It hands out
 * components from that volume's profile, cached under a string key the caller chooses.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class URP_VolumeManager : MonoBehaviour
{
    public static URP_VolumeManager instance;
    Volume globalVolume;
    public Volume GlobalVolume
    {
        get
        {
            if (globalVolume == null)
                globalVolume = GetComponent<Volume>();
            return globalVolume;
        }
    }

    private void Awake()
    {
        // The first instance persists across loads; a copy woken by loading its scene again is
        // destroyed, so only one global volume stays.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    Dictionary<string, VolumeComponent> globalComps = new Dictionary<string, VolumeComponent>();

    /// <summary>
    /// The cache is keyed by name, not type, so a later call with the same name but another T gets
    /// null from the as cast. A miss is not cached, so the profile is searched again next time.
    /// </summary>
    public T GetVolumeComp<T>(string name) where T : VolumeComponent
    {
        if (globalComps.ContainsKey(name))
        {
            return globalComps[name] as T;
        }
        else
        {
            T comp;
            GlobalVolume.profile.TryGet<T>(out comp);
            if (comp != null)
                globalComps[name] = comp;
            return comp;
        }
    }
}
