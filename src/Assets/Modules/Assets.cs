/*
 * Builds the survivor's projectile and effect prefabs once at startup: it clones the game's
 * addressable prefabs, changes their components and registers each clone with R2API's
 * ContentAddition. Each clone is kept in a public static field, so other code can fire or spawn it
 * by reference. The special's ball and its pillar are built as a pair. The ball's impact explosion
 * spawns the pillar as its single child, and both read the same debuff choice from
 * MainPlugin.configSpecialDebuff, so that config must be bound before Init runs. Init is
 * synchronous, because every WaitForCompletion blocks until its asset has loaded.
 */
using EntityStates;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using RoR2.Projectile;
using RoR2.Skills;

namespace CalreTix.Modules {
    internal class Assets
    {


        /// <summary>
        /// Soul rocket and shard projectile clones, filled in by Init and null until it has run.
        /// </summary>
        public static GameObject lunarGolemCannonProjectile;
        public static GameObject lunarGolemShardProjectile;

        /// <summary>
        /// Effect clones, registered through ContentAddition.AddEffect rather than as projectiles.
        /// </summary>
        public static GameObject lunarGolemMiniMuzzle;
        public static GameObject lunarGolemMiniDust;
        public static GameObject lunarGolemSlamEffect;
        public static GameObject lunarGolemDashEffect;

        /// <summary>
        /// The special's ball and the fire pillar that the ball spawns on impact.
        /// </summary>
        public static GameObject lunarGolemSpecialProjectile;
        public static GameObject lunarGolemSpecialExplosion;

        internal static void Init()
        {

            MonoBehaviour.print("Adding custom assets...");

            // Projectile effects
            lunarGolemCannonProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/LunarGolemTwinShotProjectile.prefab").WaitForCompletion(), "CalreTix/SoulRocketProjectile");
            MonoBehaviour.print("Aaaaaaaaand...");
            // With no falloff, every target inside the blast takes full damage whatever its
            // distance from the centre. The radius then grows by a quarter, so a radius of 4 would
            // become 5.
            lunarGolemCannonProjectile.GetComponent<ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            lunarGolemCannonProjectile.GetComponent<ProjectileImpactExplosion>().blastRadius *= 1.25f;
            // Sets the sideways oscillation of the rocket's path, then raises its forward speed by
            // half again, so a speed of 40 would become 60.
            lunarGolemCannonProjectile.GetComponent<ProjectileSimple>().oscillateMagnitude = 12.5f;
            lunarGolemCannonProjectile.GetComponent<ProjectileSimple>().oscillateSpeed = 10f;
            lunarGolemCannonProjectile.GetComponent<ProjectileSimple>().desiredForwardSpeed *= 1.5f;

            ContentAddition.AddProjectile(lunarGolemCannonProjectile);
            MonoBehaviour.print($"Added: {lunarGolemCannonProjectile}");
            
            lunarGolemShardProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/LunarShardProjectile.prefab").WaitForCompletion(), "CalreTix/LunarShardProjectile", true);
            // Scales the shard's on-hit procs to half strength.
            lunarGolemShardProjectile.GetComponent<ProjectileController>().procCoefficient = 0.5f;
            ContentAddition.AddProjectile(lunarGolemShardProjectile);
            MonoBehaviour.print($"Added: {lunarGolemShardProjectile}");

            // Secondary
            lunarGolemMiniMuzzle = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/MuzzleflashLunarGolemTwinShot.prefab").WaitForCompletion(), "CalreTix/minimuzzle");
            lunarGolemMiniMuzzle.AddComponent<NetworkIdentity>();
            ContentAddition.AddEffect(lunarGolemMiniMuzzle);
            MonoBehaviour.print($"Added: {lunarGolemMiniMuzzle}");

            lunarGolemMiniDust = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/BlastSmokeLunarGolem.prefab").WaitForCompletion(), "CalreTix/minidust");
            lunarGolemMiniDust.AddComponent<NetworkIdentity>();
            ContentAddition.AddEffect(lunarGolemMiniDust);
            MonoBehaviour.print($"Added: {lunarGolemMiniDust}");

            lunarGolemSlamEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherSlamImpact.prefab").WaitForCompletion(), "CalreTix/SmallSlam");
            lunarGolemSlamEffect.AddComponent<NetworkIdentity>();
            ContentAddition.AddEffect(lunarGolemSlamEffect);
            MonoBehaviour.print($"Added: {lunarGolemSlamEffect}");

            lunarGolemDashEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherDashEffect.prefab").WaitForCompletion(), "CalreTix/SmallBrotherDash");
            lunarGolemDashEffect.AddComponent<NetworkIdentity>();
            ContentAddition.AddEffect(lunarGolemDashEffect);
            MonoBehaviour.print($"Added: {lunarGolemDashEffect}");

            //Special
            lunarGolemSpecialProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarWisp/LunarWispTrackingBomb.prefab").WaitForCompletion(), "CalreTix/LunarWispBall");
            // The config entry is an Int32, so its value is widened to float here and compared
            // exactly against 0 through 6.
            float debuffID = MainPlugin.configSpecialDebuff.Value;
            DamageType debuffType;
            float specialBigDamage = 0.5f;

            if (debuffID == 0)
            {
                debuffType = DamageType.Generic;
            }
            else if (debuffID == 1)
            {
                debuffType = DamageType.CrippleOnHit;
            }
            else if (debuffID == 2)
            {
                debuffType = DamageType.ClayGoo;
            }
            else if (debuffID == 3)
            {
                debuffType = DamageType.Nullify;
            }
            else if (debuffID == 4)
            {
                debuffType = DamageType.WeakOnHit;
            }
            else if (debuffID == 5)
            {
                debuffType = DamageType.Shock5s;
            }
            else if (debuffID == 6)
            {
                debuffType = DamageType.ApplyMercExpose;
            }
            else //-1
            {
                // Any value outside 0 to 6, including the default -1, lands here and selects
                // CrippleOnHit, which is the same result as 1.
                debuffType = DamageType.CrippleOnHit; //Default to cripple
            }
            // The chosen debuff is OR-ed with a one-second stun, so the ball always stuns. With 0
            // (Generic, no flag of its own), the stun is its only effect.
            lunarGolemSpecialProjectile.GetComponent<ProjectileDamage>().damageType = debuffType | DamageType.Stun1s;
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().falloffModel = BlastAttack.FalloffModel.None;
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().blastRadius = 12f;
            // On impact the explosion spawns exactly one child, the pillar assigned below, at half
            // the ball's damage, so a ball dealing 200 gives a pillar with 100.
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().fireChildren = true;
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().childrenCount = 1;
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().childrenDamageCoefficient = specialBigDamage;
            // Halves the contact sphere, so the ball must pass closer to something before it
            // detonates.
            lunarGolemSpecialProjectile.GetComponent<SphereCollider>().radius *= 0.5f;
            // A zero turn rate keeps the steering component from turning the ball, so it flies
            // straight.
            lunarGolemSpecialProjectile.GetComponent<ProjectileSteerTowardTarget>().rotationSpeed = 0f;
            lunarGolemSpecialProjectile.GetComponent<ProjectileSimple>().desiredForwardSpeed = 90f;
            lunarGolemSpecialProjectile.GetComponent<ProjectileSimple>().enableVelocityOverLifetime = true;
            // The speed multiplier falls linearly from 1 at curve time 0 to 0.1 at 0.5 and stays
            // at 0.1 past that end, so a speed of 90 slows to 9.
            lunarGolemSpecialProjectile.GetComponent<ProjectileSimple>().velocityOverLifetime = AnimationCurve.Linear(0f, 1f, 0.5f, 0.1f);

            lunarGolemSpecialExplosion = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherFirePillar.prefab").WaitForCompletion(), "Prefabs/Custom/FirePillar");
            lunarGolemSpecialExplosion.GetComponent<ProjectileDamage>().damageType = debuffType | DamageType.SlowOnHit;
            // Lets the pillar look up to 1000 units away for a surface to align to.
            lunarGolemSpecialExplosion.GetComponent<AlignToNormal>().maxDistance = 1000;
            // The damage zone lasts ten seconds and, with a zero force vector, pushes nothing
            // inside it.
            lunarGolemSpecialExplosion.GetComponent<ProjectileDotZone>().lifetime = 10;
            lunarGolemSpecialExplosion.GetComponent<ProjectileDotZone>().forceVector = Vector3.zero;
            // The link needs the pillar clone to exist already, which is why the pillar is created
            // just above.
            lunarGolemSpecialProjectile.GetComponent<ProjectileImpactExplosion>().childrenProjectilePrefab = lunarGolemSpecialExplosion;

            ContentAddition.AddProjectile(lunarGolemSpecialProjectile);
            MonoBehaviour.print($"Added: {lunarGolemSpecialProjectile}");

            // The child is registered as a projectile too, so the ball's impact can spawn it.
            ContentAddition.AddProjectile(lunarGolemSpecialExplosion);
            MonoBehaviour.print($"Added: {lunarGolemSpecialExplosion}");
        }
    }
}
