/*
 * Entry point loaded by BepInEx: it binds the config entries, then builds the assets and the
 * survivor. Awake's order matters, because Modules.Assets.Init reads configSpecialDebuff while it
 * builds the special projectile.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Networking;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;
using R2API;
using R2API.Utils;
using UnityEngine.AddressableAssets;

namespace CalreTix
{
    /// <summary>
    /// The network attribute requires every player to run this mod at the same version. R2API is a
    /// hard dependency, so the plugin will not load without it.
    /// </summary>
    [BepInPlugin("com.Taldatia.LunarGolem", "Lunar Chimera (Golem) Survivor", "0.1.0")]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency("SurvivorAPI", "PrefabAPI", "LoadoutAPI")]
    public class MainPlugin : BaseUnityPlugin
    {
        public static GameObject voidPrimaryProjectile;
        public static GameObject voidSecondaryProjectile;
        public static GameObject voidSpecialProjectile;

        // Initialize primary projectile damage scales
        public static ConfigEntry<float> configPrimaryLDamage { get; set; }
        public static ConfigEntry<float> configPrimaryHDamage { get; set; }


        // Initialize secondary projectile base damage
        public static ConfigEntry<float> configSecondaryDamage { get; set; }

        // Initialize secondary projectile base debuff type
        public static ConfigEntry<Int32> configSecondaryDebuff { get; set; }

        // Initialize special projectile base damage
        public static ConfigEntry<float> configSpecialDamage { get; set; }

        // Initialize special projectile base debuff type
        public static ConfigEntry<Int32> configSpecialDebuff { get; set; }

        /// <summary>
        /// Config.Bind returns the entry for a section and key, and writes the default and
        /// description to the config file when the key is absent. Binding must finish before the
        /// Init calls read the values.
        /// </summary>
        public void Awake()
        {
            // Primary
            configPrimaryLDamage = base.Config.Bind<float>("1 - Primary", "Light Attack Damage Scale", 1f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
            configPrimaryHDamage = base.Config.Bind<float>("1 - Primary", "Heavy Attack Damage Scale", 1f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");

            // Secondary
            configSecondaryDamage = base.Config.Bind<float>("2 - Secondary", "Secondary Attack Damage Scale", 1f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
            configSecondaryDebuff = base.Config.Bind<Int32>("2 - Secondary", "Secondary Attack Debuff Type", -1, "0=None, 1=Lunar Detonate, 2=Bleed, 3=Frost, 4=Mineral, 5=Blight, 6=Cripple, -1=Default");

            // Special
            configSpecialDamage = base.Config.Bind<float>("4 - Special", "Special Attack Damage Scale", 1f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
            // In Modules.Assets, 0 to 6 map to damage types, and any other value, -1 included,
            // gives CrippleOnHit, the same as 1.
            configSpecialDebuff = base.Config.Bind<Int32>("4 - Special", "Special Attack Debuff Type", -1, "0=None, 1=Cripple, 2=Tar, 3=Reaver Nullify, 4=Rex Weaken, 5=Shock, 6=Expose, -1=Default");

            // Init assets
            Modules.Assets.Init();

            // Init survivor
            Modules.Survivors.Init();
        }
    }
}
