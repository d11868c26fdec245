// Stand-in for Risk of Rain 2 (RoR2 and its EntityStates), not the game itself: the types and members that the mod,
// its start and its tests use, the game's prefabs that the mod loads, and a plain game that runs the states and
// records what they hand to it (projectiles, blasts, effects).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityStates;
using EntityStates.LunarGolem;
using KinematicCharacterController;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    // The game's prefabs that the mod loads by address, each with the components that the mod reaches on it
    internal static class GameAssets
    {
        private static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
        {
            { "RoR2/Base/LunarGolem/LunarGolemTwinShotProjectile.prefab", new[] { typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileImpactExplosion), typeof(ProjectileSimple) } },
            { "RoR2/Base/Brother/LunarShardProjectile.prefab", new[] { typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileSimple) } },
            { "RoR2/Base/LunarWisp/LunarWispTrackingBomb.prefab", new[] { typeof(ProjectileController), typeof(ProjectileDamage), typeof(ProjectileImpactExplosion), typeof(ProjectileSimple), typeof(ProjectileSteerTowardTarget), typeof(SphereCollider) } },
            { "RoR2/Base/Brother/BrotherFirePillar.prefab", new[] { typeof(ProjectileController), typeof(ProjectileDamage), typeof(AlignToNormal), typeof(ProjectileDotZone) } },
            { "RoR2/Base/LunarGolem/MuzzleflashLunarGolemTwinShot.prefab", new Type[0] },
            { "RoR2/Base/LunarGolem/BlastSmokeLunarGolem.prefab", new Type[0] },
            { "RoR2/Base/Brother/BrotherSlamImpact.prefab", new Type[0] },
            { "RoR2/Base/Brother/BrotherDashEffect.prefab", new Type[0] },
            { "RoR2/Base/LunarGolem/LunarGolemBody.prefab", null },
        };

        internal static GameObject Load(string address)
        {
            if (!loaded.TryGetValue(address, out GameObject prefab))
            {
                Type[] components = prefabs[address];
                prefab = components == null ? LunarGolemBody() : Prefab(Path.GetFileNameWithoutExtension(address), components);
                loaded[address] = prefab;
            }
            return prefab;
        }

        internal static GameObject Prefab(string name, params Type[] components)
        {
            GameObject prefab = new GameObject(name) { isPrefab = true };
            foreach (Type component in components)
            {
                prefab.AddComponent(component);
            }
            return prefab;
        }

        private static GameObject LunarGolemBody()
        {
            GameObject body = Prefab("LunarGolemBody", typeof(CharacterBody), typeof(ModelLocator), typeof(CapsuleCollider), typeof(KinematicCharacterMotor),
                typeof(CharacterMotor), typeof(CharacterDirection), typeof(InputBankTest), typeof(CameraTargetParams), typeof(SetStateOnHurt),
                typeof(SkillLocator), typeof(SfxLocator), typeof(TeamComponent), typeof(NetworkIdentity));
            body.GetComponent<CharacterBody>().aimOriginTransform = Child(body.transform, "AimOrigin", new Vector3(0f, 3f, 0f));
            ModelLocator modelLocator = body.GetComponent<ModelLocator>();
            modelLocator.modelBaseTransform = Child(body.transform, "ModelBase", Vector3.zero);
            modelLocator.modelTransform = Child(modelLocator.modelBaseTransform, "mdlLunarGolem", Vector3.zero);
            modelLocator.modelTransform.gameObject.AddComponent<ChildLocator>().transformPairs = new[]
            {
                Child(modelLocator.modelTransform, "MuzzleLT", new Vector3(-1.5f, 4f, 1f)),
                Child(modelLocator.modelTransform, "MuzzleRT", new Vector3(1.5f, 4f, 1f)),
                Child(modelLocator.modelTransform, "MuzzleLB", new Vector3(-1.5f, 2f, 1f)),
                Child(modelLocator.modelTransform, "MuzzleRB", new Vector3(1.5f, 2f, 1f)),
                Child(modelLocator.modelTransform, "Head", new Vector3(0f, 5f, 0.5f)),
            };
            CapsuleCollider capsule = body.GetComponent<CapsuleCollider>();
            capsule.radius = 2f;
            capsule.height = 6f;
            body.GetComponent<KinematicCharacterMotor>().Capsule = capsule;
            body.GetComponent<CharacterMotor>().Motor = body.GetComponent<KinematicCharacterMotor>();
            body.GetComponent<CameraTargetParams>().cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            skillLocator.primary = MonsterSkill(body, "ChargeTwinShot", typeof(ChargeTwinShot));
            skillLocator.secondary = MonsterSkill(body, "FireTwinShots", typeof(FireTwinShots));
            body.AddComponent<EntityStateMachine>().customName = "Body";
            body.AddComponent<EntityStateMachine>().customName = "Weapon";
            body.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            return body;
        }

        private static Transform Child(Transform parent, string name, Vector3 localPosition)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            child.localPosition = localPosition;
            return child;
        }

        private static GenericSkill MonsterSkill(GameObject body, string skillName, Type state)
        {
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.skillName = skillName;
            skillDef.activationState = new SerializableEntityStateType(state);
            skillDef.activationStateMachineName = "Weapon";
            GenericSkill skill = body.AddComponent<GenericSkill>();
            skill._skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skill._skillFamily.variants = new[] { new SkillFamily.Variant { skillDef = skillDef } };
            return skill;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags
        {
            None = 0,
            IgnoreFallDamage = 1,
            ImmuneToExecutes = 2,
            SprintAnyDirection = 4,
        }

        public BodyFlags bodyFlags;
        public Transform aimOriginTransform;
        public string baseNameToken;
        public Texture portraitIcon;
        public float baseDamage;
        public float levelDamage;
        public float baseCrit;
        public float levelCrit;
        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseMaxShield;
        public float levelMaxShield;
        public float baseArmor;
        public float levelArmor;
        public float baseRegen;
        public float levelRegen;
        public float baseMoveSpeed;
        public float levelMoveSpeed;
        public float baseAcceleration;
        public int baseJumpCount;
        public float baseJumpPower;
        public float baseAttackSpeed = 1f;
        public float sprintingSpeedMultiplier = 1.45f;
        public bool isSprinting;

        // The stats at level 1
        public float damage => baseDamage;
        public float crit => baseCrit;
        public float attackSpeed => baseAttackSpeed;
        public float moveSpeed => baseMoveSpeed * (isSprinting ? sprintingSpeedMultiplier : 1f);

        public Vector3 corePosition => transform.position;
        public Vector3 footPosition => transform.position;

        public bool RollCrit() => Util.CheckRoll(crit);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform;
        public Transform modelTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        public Transform[] transformPairs;

        public int FindChildIndex(string childName) => Array.FindIndex(transformPairs, child => child.name == childName);
        public Transform FindChild(int childIndex) => transformPairs[childIndex];
        /// <summary>
        /// In this stub an unknown name gives index -1, and FindChild(int) then throws
        /// IndexOutOfRangeException. The game's ChildLocator returns null instead.
        /// </summary>
        public Transform FindChild(string childName) => FindChild(FindChildIndex(childName));
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
    }

    public class CharacterCameraParams : ScriptableObject
    {
        public CharacterCameraParamsData data;
    }

    public struct CharacterCameraParamsData
    {
        public Vector3 idealLocalCameraPos;
        public float pivotVerticalOffset;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeHitStunned = true;
    }

    public class SfxLocator : MonoBehaviour
    {
        public string barkSound = "LunarGolemBark";
    }

    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        public float newDuration = 1f;
    }

    public class AlignToNormal : MonoBehaviour
    {
        public float maxDistance = 10f;
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string displayNameToken;
        public string descriptionToken;
        public Color primaryColor;
        public float desiredSortPosition;
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        // The variant that the loadout chose
        public int variantIndex;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => _skillFamily.variants[variantIndex].skillDef;

        // As the game does when the player presses the key
        public bool ExecuteIfReady()
        {
            // This stub always queues the state and returns true, with no stock, cooldown or
            // interrupt-priority check. The game refuses a skill that cannot fire and returns
            // false.
            EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName).SetNextState(EntityStateCatalog.InstantiateState(skillDef.activationState));
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));
        public EntityState state;
        private EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            // A name that matches no machine throws InvalidOperationException here, from First,
            // whereas the game's FindByCustomName returns null.
            return gameObject.GetComponents<EntityStateMachine>().First(machine => machine.customName == customName);
        }

        public void SetNextState(EntityState newNextState)
        {
            nextState = newNextState;
        }

        public void SetNextStateToMain()
        {
            SetNextState(EntityStateCatalog.InstantiateState(mainStateType));
        }

        public bool IsInMainState() => state != null && state.GetType() == mainStateType.stateType;

        /// <summary>
        /// A new machine holds no state until SetNextState, so IsInMainState starts false in this
        /// stub. The game's machine enters its initial state when it starts.
        /// </summary>
        public override void FixedUpdate()
        {
            if (nextState != null)
            {
                state?.OnExit();
                state = nextState;
                nextState = null;
                state.outer = this;
                state.OnEnter();
            }
            state?.FixedUpdate();
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
        }

        public ButtonState skill1;
        public Vector3 moveVector;
        /// <summary>
        /// Stays fixed at +z unless set, whereas the game updates it from the player's aim every
        /// frame.
        /// </summary>
        public Vector3 aimDirection = Vector3.forward;

        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOriginTransform.position;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward = Vector3.forward;
    }

    public struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }

    // Moves its body each step; the ground is at y = 0
    public class CharacterMotor : MonoBehaviour
    {
        public KinematicCharacterMotor Motor;
        public Vector3 velocity;
        public Vector3 rootMotion;
        public float walkSpeedPenaltyCoefficient = 1f;
        public CharacterGravityParameters gravityParameters;
        public bool isGrounded = true;

        public override void FixedUpdate()
        {
            if (!isGrounded && gravityParameters.channeledAntiGravityGranterCount <= 0)
            {
                velocity += Physics.gravity * Time.fixedDeltaTime;
            }
            // This stub has no collisions, so only the y = 0 plane stops the body. The game's
            // motor moves the body against the level's colliders.
            Vector3 position = transform.position + velocity * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
            isGrounded = position.y <= 0f;
            if (isGrounded)
            {
                position.y = 0f;
                velocity.y = 0f;
            }
            transform.position = position;
        }
    }

    public enum TeamIndex
    {
        None = -1,
        Neutral = 0,
        Player = 1,
        Monster = 2,
    }

    public struct TeamMask
    {
        public int mask;

        public static TeamMask allButNeutral => new TeamMask { mask = ~(1 << (int)TeamIndex.Neutral) };

        public void RemoveTeam(TeamIndex teamIndex) => mask &= ~(1 << (int)teamIndex);
        public bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (mask & (1 << (int)teamIndex)) != 0;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent teamComponent = gameObject.GetComponent<TeamComponent>();
            return teamComponent ? teamComponent.teamIndex : TeamIndex.None;
        }
    }

    public class HurtBox : MonoBehaviour
    {
    }

    // Finds the scene's HurtBoxes that the filters let through
    public class BullseyeSearch
    {
        public enum SortMode
        {
            None,
            Distance,
        }

        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        public TeamMask teamMaskFilter;
        public SortMode sortMode;
        private IEnumerable<HurtBox> candidates = Enumerable.Empty<HurtBox>();

        public void RefreshCandidates()
        {
            // There is no line-of-sight filter here, unlike the game's BullseyeSearch, which by
            // default drops targets hidden behind world geometry.
            candidates = UnityEngine.Object.FindObjectsOfType<HurtBox>().Where(hurtBox => teamMaskFilter.HasTeam(TeamComponent.GetObjectTeam(hurtBox.gameObject))
                && Vector3.Distance(hurtBox.transform.position, searchOrigin) <= maxDistanceFilter
                && Vector3.Angle(searchDirection, hurtBox.transform.position - searchOrigin) <= maxAngleFilter).ToList();
            if (sortMode == SortMode.Distance)
            {
                candidates = candidates.OrderBy(hurtBox => Vector3.Distance(hurtBox.transform.position, searchOrigin)).ToList();
            }
        }

        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    [Flags]
    public enum DamageType
    {
        Generic = 0,
        CrippleOnHit = 1 << 0,
        ClayGoo = 1 << 1,
        Nullify = 1 << 2,
        WeakOnHit = 1 << 3,
        Shock5s = 1 << 4,
        ApplyMercExpose = 1 << 5,
        Stun1s = 1 << 6,
        SlowOnHit = 1 << 7,
        LunarSecondaryRootOnHit = 1 << 8,
        BleedOnHit = 1 << 9,
        ArmorReductionOnHit = 1 << 10,
    }

    public enum DamageColorIndex
    {
        Default,
    }

    public struct ProcChainMask
    {
    }

    // Recorded when fired: what the game was handed
    public class BlastAttack
    {
        public enum FalloffModel
        {
            None,
            Linear,
        }

        public static readonly List<BlastAttack> fired = new List<BlastAttack>();

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel;
        public float baseDamage;
        public float baseForce;
        public bool crit;
        public DamageType damageType;
        public float procCoefficient;

        /// <summary>
        /// Fire only records the blast in this stub, whereas the game's Fire damages and pushes the
        /// bodies it hits.
        /// </summary>
        public void Fire() => fired.Add(this);
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation;
    }

    // Records the effects that it is handed
    public static class EffectManager
    {
        public static readonly List<(GameObject effectPrefab, EffectData effectData)> spawned = new List<(GameObject, EffectData)>();

        /// <summary>
        /// Only records the prefab and data, whereas the game spawns the effect object.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) => spawned.Add((effectPrefab, effectData));

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit)
        {
            SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);
        }

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            // This stub assumes every link from ModelLocator to the muzzle is present. The game's
            // SimpleMuzzleFlash spawns nothing when the model, ChildLocator or muzzle is missing.
            Transform muzzle = obj.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild(muzzleName);
            SimpleEffect(effectPrefab, muzzle.position, muzzle.rotation, transmit);
        }
    }

    public static class Util
    {
        // Sounds do nothing here
        public static void PlaySound(string soundString, GameObject gameObject)
        {
        }

        public static void PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat)
        {
        }

        public static bool CheckRoll(float percentChance) => UnityEngine.Random.Range(0f, 100f) < percentChance;

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => QuaternionSafeLookRotation(forward, Vector3.up);

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards)
        {
            return forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward, upwards);
        }

        // Turns the aim by a random angle between the spreads, scaled on each axis, plus the bonus angles (degrees)
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            float spread = UnityEngine.Random.Range(minSpread, maxSpread);
            double turn = UnityEngine.Random.Range(0f, 2f * (float)Math.PI);
            float yaw = (float)Math.Cos(turn) * spread * spreadYawScale + bonusYaw;
            float pitch = (float)Math.Sin(turn) * spread * spreadPitchScale + bonusPitch;
            return Quaternion.LookRotation(aimDirection) * (Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(-pitch, Vector3.right) * Vector3.forward);
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public float procCoefficient = 1f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public DamageType damageType;
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public BlastAttack.FalloffModel falloffModel = BlastAttack.FalloffModel.Linear;
        public float blastRadius = 6f;
        public bool fireChildren;
        public int childrenCount;
        public float childrenDamageCoefficient;
        public GameObject childrenProjectilePrefab;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 40f;
        public float oscillateMagnitude;
        public float oscillateSpeed;
        public bool enableVelocityOverLifetime;
        public AnimationCurve velocityOverLifetime;
    }

    public class ProjectileSteerTowardTarget : MonoBehaviour
    {
        public float rotationSpeed = 90f;
    }

    public class ProjectileDotZone : MonoBehaviour
    {
        public float lifetime = 5f;
        public Vector3 forceVector = Vector3.up;
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public bool useSpeedOverride;
        public float speedOverride;
        public bool useFuseOverride;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    // Records the projectiles that it is handed
    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public readonly List<FireProjectileInfo> fired = new List<FireProjectileInfo>();

        /// <summary>
        /// Only records the info, whereas the game instantiates the projectile, which then moves
        /// and can hit.
        /// </summary>
        public void FireProjectile(FireProjectileInfo fireProjectileInfo) => fired.Add(fireProjectileInfo);

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = prefab,
                position = position,
                rotation = rotation,
                owner = owner,
                damage = damage,
                force = force,
                crit = crit,
                damageColorIndex = damageColorIndex,
                target = target,
                useSpeedOverride = speedOverride != -1f,
                speedOverride = speedOverride,
            });
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public int baseMaxStock = 1;
        public float baseRechargeInterval;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool cancelSprintingOnActivation;
        public bool dontAllowPastMaxStocks;
        public bool forceSprintDuringState;
        public bool fullRestockOnAssign;
        public bool isCombatSkill;
        public bool mustKeyPress;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
    }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem
    {
    }
}

namespace RoR2.Orbs
{
    public class OrbManager
    {
    }
}

namespace EntityStates
{
    public enum InterruptPriority
    {
        Any,
        Skill,
        PrioritySkill,
        Frozen,
    }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType)
        {
            this.stateType = stateType;
        }

        public Type stateType { get; }
    }

    public static class EntityStateCatalog
    {
        public static EntityState InstantiateState(SerializableEntityStateType serializableStateType)
        {
            return (EntityState)Activator.CreateInstance(serializableStateType.stateType);
        }
    }

    // Run by its EntityStateMachine; animations, aim mode, recoil and sounds do nothing here
    public class EntityState
    {
        public EntityStateMachine outer;
        protected float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        // The local player's body
        protected bool isAuthority => true;
        protected CharacterBody characterBody => gameObject.GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => gameObject.GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => gameObject.GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => gameObject.GetComponent<InputBankTest>();
        protected ModelLocator modelLocator => gameObject.GetComponent<ModelLocator>();
        protected SfxLocator sfxLocator => gameObject.GetComponent<SfxLocator>();
        protected bool isGrounded => characterMotor.isGrounded;

        public virtual void OnEnter()
        {
        }

        public virtual void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
        }

        public virtual void OnExit()
        {
        }

        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
        protected Transform GetModelTransform() => modelLocator.modelTransform;
        protected Ray GetAimRay() => new Ray(inputBank.aimOrigin, inputBank.aimDirection);
        protected TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

        protected void PlayAnimation(string layerName, string animationStateName)
        {
        }

        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
        }

        protected void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration)
        {
        }

        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
        {
        }
    }

    public class BaseState : EntityState
    {
        protected float attackSpeedStat = 1f;
        protected float damageStat;
        protected float critStat;
        protected float moveSpeedStat;

        // The body's stats as the state begins
        public override void OnEnter()
        {
            base.OnEnter();
            attackSpeedStat = characterBody.attackSpeed;
            damageStat = characterBody.damage;
            critStat = characterBody.crit;
            moveSpeedStat = characterBody.moveSpeed;
        }

        protected bool RollCrit() => Util.CheckRoll(critStat);

        protected void StartAimMode(float duration, bool snap)
        {
        }

        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
        }
    }

    // The idle main state of a state machine
    public class Idle : EntityState
    {
    }
}

namespace EntityStates.LunarGolem
{
    /// <summary>
    /// Only static fields exist on this state, so once entered it fires nothing and never moves its
    /// machine on. The game's state charges and then goes on to fire.
    /// </summary>
    public class ChargeTwinShot : BaseState
    {
        public static string chargeSoundString = "LunarGolemChargeTwinShot";
        public static GameObject effectPrefab = GameAssets.Prefab("ChargeTwinShotEffect", typeof(ScaleParticleSystemDuration));
    }

    /// <summary>
    /// This state is empty too, whereas the game's state fires its twin shots and then returns the
    /// machine to its main state.
    /// </summary>
    public class FireTwinShots : BaseState
    {
        public static string leftMuzzleTop = "MuzzleLT";
        public static string rightMuzzleTop = "MuzzleRT";
        public static string leftMuzzleBot = "MuzzleLB";
        public static string rightMuzzleBot = "MuzzleRB";
        public static float damageCoefficient = 2f;
        public static string attackSoundString = "LunarGolemFireTwinShots";
    }
}

namespace EntityStates.BrotherMonster
{
    /// <summary>
    /// The states below also carry only static fields and do nothing once entered, unlike the
    /// game's states of these names, which act and then end.
    /// </summary>
    public class BaseSlideState : BaseState
    {
        public static GameObject slideEffectPrefab = GameAssets.Prefab("BrotherSlideEffect");
        public static string soundString = "BrotherSlide";
    }

    public class ExitSkyLeap : BaseState
    {
        public static string soundString = "BrotherExitSkyLeap";
    }
}

namespace EntityStates.BrotherMonster.Weapon
{
    public class FireLunarShards : BaseState
    {
        public static GameObject muzzleFlashEffectPrefab = GameAssets.Prefab("BrotherLunarShardMuzzleflash");
        public static string fireSound = "BrotherFireLunarShards";
    }
}

namespace EntityStates.LunarWisp
{
    public class SeekingBomb : BaseState
    {
        public static GameObject chargingEffectPrefab = GameAssets.Prefab("LunarWispChargeBombEffect", typeof(ScaleParticleSystemDuration));
        public static string spinUpSoundString = "LunarWispSpinUp";
        public static string spinDownSoundString = "LunarWispSpinDown";
        public static string fireBombSoundString = "LunarWispFireBomb";
    }
}
