/*
 * Builds static lookups from the inspector list, mapping each key to its skeleton data and its
 * head-replacement flag. Start clears both lookups and refills them, so the most recent Start
 * wins. The static getters return null or false for a null or unknown key. Before any Start has
 * run, the dictionaries are null and the getters throw. A key that appears twice in the list makes
 * Add throw partway through the fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Spine.Unity;

[Serializable]
public class WorkerAnimationEditor
{
    public String Key;
    public SkeletonDataAsset SkeletonData;
    public Boolean CanReplaceHead;
}

public class WorkerAnimationController : MonoBehaviour
{
    private static Dictionary<string, SkeletonDataAsset> Skeletons;
    private static Dictionary<string, bool> Heads;

    [SerializeField]
    public List<WorkerAnimationEditor> KeysAndAnimations = new List<WorkerAnimationEditor>();

    public static SkeletonDataAsset GetSkeletonData(string animationId)
    {
        if (animationId == null || !Skeletons.ContainsKey(animationId))
        {
            return null;
        }
        return Skeletons[animationId];
    }

    public static bool CanReplaceHead(string animationId)
    {
        if (animationId == null || !Heads.ContainsKey(animationId))
        {
            return false;
        }
        return Heads[animationId];
    }

    void Start()
    {
        if (Skeletons == null)
        {
            Skeletons = new Dictionary<string, SkeletonDataAsset>();
        }
        if (Heads == null)
        {
            Heads = new Dictionary<string, bool>();
        }

        Skeletons.Clear();
        Heads.Clear();

        foreach (var element in KeysAndAnimations)
        {
            Skeletons.Add(element.Key, element.SkeletonData);
            Heads.Add(element.Key, element.CanReplaceHead);
        }
    }
}
