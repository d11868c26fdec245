// Stand-in for R2API, the modding library, not R2API itself: PrefabAPI's clones, and ContentAddition, which records
// what it is handed where the start and the tests read it (it stands for the game's content catalog).
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        // A copy that is a prefab, not a live object of the scene
        public static GameObject InstantiateClone(this GameObject g, string nameToSet, bool registerNetwork = true)
        {
            // registerNetwork is ignored in this stub, whereas R2API registers the clone as a
            // networked prefab when it is true.
            GameObject clone = UnityEngine.Object.Copy(g, true);
            clone.name = nameToSet;
            return clone;
        }
    }

    public static class ContentAddition
    {
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>();
        public static readonly List<GameObject> projectilePrefabs = new List<GameObject>();
        public static readonly List<GameObject> effectPrefabs = new List<GameObject>();
        public static readonly List<Type> entityStates = new List<Type>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

        public static void AddBody(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);
        public static void AddProjectile(GameObject projectilePrefab) => projectilePrefabs.Add(projectilePrefab);
        public static void AddEffect(GameObject effectPrefab) => effectPrefabs.Add(effectPrefab);
        public static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
        public static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);
        public static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);

        public static SerializableEntityStateType AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            entityStates.Add(typeof(T));
            // wasAdded is always true here, even for a type added twice, whereas R2API reports
            // false when it does not add the state.
            wasAdded = true;
            return new SerializableEntityStateType(typeof(T));
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel
    {
        NoNeedForSync,
        EveryoneMustHaveMod,
    }

    public enum VersionStrictness
    {
        DifferentModVersionsAreOk,
        EveryoneNeedSameModVersion,
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public R2APISubmoduleDependency(params string[] submodules)
        {
        }
    }
}
