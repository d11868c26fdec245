/*
 * Each test loads the mod the way BepInEx would: it points the game root at a fresh temporary
 * folder, optionally writes a config file there, clears the ContentAddition registries and calls
 * MainPlugin.Awake. Content tests then read back the registered prefabs, survivor, skill families
 * and written config. Play tests also spawn the survivor and two enemies, trigger one skill,
 * advance the scene one fixed step at a time until the Weapon state machine returns to its main
 * state, and check the projectiles or blast attacks recorded since the press. Load must come
 * before Spawn, and Spawn before any of the skill helpers, because they read the spawned player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

// The stand-ins keep their state in statics
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalreTix.Tests
{
    // Loads the mod as BepInEx does, in a game folder of its own, and plays the survivor as the game does
    public class LunarGolemTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder and a
        /// config file written by one test cannot reach another.
        /// </summary>
        private readonly string gameFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Both fields stay null until Spawn runs, so every helper that plays a skill needs Spawn
        /// first.
        /// </summary>
        private GameObject player;
        private GameObject nearEnemy;

        /// <summary>
        /// Destroying every object that has a Transform clears the scene, so bodies and enemies
        /// from this test cannot be picked up by the next one; the recursive delete removes the
        /// config file with its folders.
        /// </summary>
        public void Dispose()
        {
            foreach (Transform live in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                UnityEngine.Object.Destroy(live.gameObject);
            }
            Directory.Delete(gameFolder, true);
        }

        /// <summary>
        /// Load writes custom settings to this file and the defaults test reads it back after the
        /// plugin has written it.
        /// </summary>
        private string ConfigPath => Path.Combine(gameFolder, "BepInEx", "config", "com.Taldatia.LunarGolem.cfg");

        /// <summary>
        /// Setting the game root comes first so the plugin reads and writes its config inside the
        /// temporary folder. With null settings no file is written, so the plugin starts from its
        /// defaults.
        /// </summary>
        private void Load(string settings = null)
        {
            Paths.GameRootPath = gameFolder;
            if (settings != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
                File.WriteAllText(ConfigPath, settings);
            }
            // The registries are static and outlive a test; clearing them lets the later Single
            // calls and ordered sequence checks see only this load.
            ContentAddition.bodyPrefabs.Clear();
            ContentAddition.projectilePrefabs.Clear();
            ContentAddition.effectPrefabs.Clear();
            ContentAddition.entityStates.Clear();
            ContentAddition.survivorDefs.Clear();
            new GameObject("BepInEx_Manager").AddComponent<MainPlugin>().Awake();
        }

        /// <summary>
        /// Single throws unless exactly one registered projectile has that name.
        /// </summary>
        private GameObject Projectile(string name) => ContentAddition.projectilePrefabs.Single(prefab => prefab.name == name);

        // Spawns the survivor at the origin facing +z, with a far and a near enemy ahead, both within the shards' cone
        private void Spawn()
        {
            // With the identity rotation the survivor faces +z; its team is Player while the
            // enemies are on Monster.
            player = UnityEngine.Object.Instantiate(ContentAddition.survivorDefs.Single().bodyPrefab, Vector3.zero, Quaternion.identity);
            player.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            // The far enemy is about 35.4 units away (sqrt(9 + 16 + 1225)) and the near one about
            // 20.4 (sqrt(16 + 400)), so targeting can be checked against the nearer one.
            Enemy(new Vector3(3f, 4f, 35f));
            nearEnemy = Enemy(new Vector3(0f, 4f, 20f));
        }

        private static GameObject Enemy(Vector3 position)
        {
            // An enemy is only a positioned object with a Monster TeamComponent and a HurtBox.
            GameObject enemy = new GameObject("Enemy");
            enemy.transform.position = position;
            enemy.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            enemy.AddComponent<HurtBox>();
            return enemy;
        }

        // Presses the key of the skill and steps until the Weapon machine is back to its main state
        private List<FireProjectileInfo> Play(Func<SkillLocator, GenericSkill> slot, int variant, Action<int> eachStep, Action<int> afterStep = null)
        {
            // The variant index is set before the press, so the skill fires with that variant's
            // definition.
            GenericSkill skill = slot(player.GetComponent<SkillLocator>());
            skill.variantIndex = variant;
            // Counting what was fired before the press lets Skip return only the projectiles from
            // this skill.
            int fired = ProjectileManager.instance.fired.Count;
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(player, "Weapon");
            skill.ExecuteIfReady();
            // Step 0 always runs, because right after the press the machine may still report its
            // main state; after that the loop stops once the machine is back, or after 600 steps,
            // and the assert below then fails. Input is set before each FixedStep and observers
            // run after it, so they see the moved position.
            for (int step = 0; step < 600 && (step == 0 || !weapon.IsInMainState()); step++)
            {
                eachStep(step);
                Scene.FixedStep();
                afterStep?.Invoke(step);
            }
            Assert.True(weapon.IsInMainState());
            return ProjectileManager.instance.fired.Skip(fired).ToList();
        }

        /// <summary>
        /// The primary key is held on every step.
        /// </summary>
        private List<FireProjectileInfo> Rockets(int variant) => Play(skills => skills.primary, variant, step => player.GetComponent<InputBankTest>().skill1.down = true);

        private List<FireProjectileInfo> Shards(int variant)
        {
            // The charge variant with the key let go early; the mobile one while sprinting
            return Play(skills => skills.primary, variant, step =>
            {
                // The key is held only for the first 10 steps, and sprinting is set only for
                // variant 1.
                player.GetComponent<InputBankTest>().skill1.down = step < 10;
                player.GetComponent<CharacterBody>().isSprinting = variant == 1;
            });
        }

        private BlastAttack Slam(Action<int> afterStep = null)
        {
            // Single fails unless the secondary produced exactly one blast.
            int blasts = BlastAttack.fired.Count;
            Play(skills => skills.secondary, 0, step => { }, afterStep);
            return BlastAttack.fired.Skip(blasts).Single();
        }

        /// <summary>
        /// The special needs no input after the press.
        /// </summary>
        private List<FireProjectileInfo> Orbs(Action<int> afterStep = null) => Play(skills => skills.special, 0, step => { }, afterStep);

        [Fact]
        public void LoadingBindsTheSixSettingsAndWritesThemWithTheirDefaults()
        {
            Load();

            string[] lines = File.ReadAllLines(ConfigPath);
            string[] expected =
            {
                "[1 - Primary]", "Light Attack Damage Scale = 1", "Heavy Attack Damage Scale = 1",
                "[2 - Secondary]", "Secondary Attack Damage Scale = 1", "Secondary Attack Debuff Type = -1",
                "[4 - Special]", "Special Attack Damage Scale = 1", "Special Attack Debuff Type = -1",
            };
            // Only section headers and key = value lines are compared, in order, so description
            // and blank lines are ignored; there is no Utility section.
            Assert.Equal(expected, lines.Where(line => line.StartsWith("[") || line.Contains(" = ")));
            // The special debuff setting is written with its list of numbered choices.
            Assert.Contains("## 0=None, 1=Lunar Detonate, 2=Bleed, 3=Frost, 4=Mineral, 5=Blight, 6=Cripple, -1=Default", lines);
            Assert.Equal(-1, MainPlugin.configSpecialDebuff.Value);
        }

        /// <summary>
        /// The settings -1 and 9 give the same debuff as 1, so both the default and an out-of-range
        /// value resolve to it.
        /// </summary>
        [Theory]
        [InlineData(0, DamageType.Generic)]
        [InlineData(1, DamageType.CrippleOnHit)]
        [InlineData(2, DamageType.ClayGoo)]
        [InlineData(3, DamageType.Nullify)]
        [InlineData(4, DamageType.WeakOnHit)]
        [InlineData(5, DamageType.Shock5s)]
        [InlineData(6, DamageType.ApplyMercExpose)]
        [InlineData(-1, DamageType.CrippleOnHit)]
        [InlineData(9, DamageType.CrippleOnHit)]
        public void SpecialDebuffSettingReachesTheOrbAndItsPillar(int setting, DamageType debuff)
        {
            Load($"[4 - Special]\nSpecial Attack Debuff Type = {setting}\n");

            // The orb always adds Stun1s and the pillar always adds SlowOnHit on top of the chosen
            // debuff.
            Assert.Equal(debuff | DamageType.Stun1s, Projectile("CalreTix/LunarWispBall").GetComponent<ProjectileDamage>().damageType);
            Assert.Equal(debuff | DamageType.SlowOnHit, Projectile("Prefabs/Custom/FirePillar").GetComponent<ProjectileDamage>().damageType);
        }

        [Fact]
        public void ProjectilesAndEffectsAreClonedTunedAndRegistered()
        {
            Load();

            // Registration order is checked, not only membership.
            Assert.Equal(new[] { "CalreTix/SoulRocketProjectile", "CalreTix/LunarShardProjectile", "CalreTix/LunarWispBall", "Prefabs/Custom/FirePillar" }, ContentAddition.projectilePrefabs.Select(prefab => prefab.name));
            Assert.Equal(new[] { "CalreTix/minimuzzle", "CalreTix/minidust", "CalreTix/SmallSlam", "CalreTix/SmallBrotherDash" }, ContentAddition.effectPrefabs.Select(prefab => prefab.name));
            GameObject gameRocket = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/LunarGolemTwinShotProjectile.prefab").WaitForCompletion();
            GameObject rocket = Projectile("CalreTix/SoulRocketProjectile");
            // Against the game's twin-shot projectile, the rocket's blast radius is 1.25 times
            // larger and its speed 1.5 times faster, with no damage falloff.
            Assert.Equal(gameRocket.GetComponent<ProjectileImpactExplosion>().blastRadius * 1.25f, rocket.GetComponent<ProjectileImpactExplosion>().blastRadius);
            Assert.Equal(gameRocket.GetComponent<ProjectileSimple>().desiredForwardSpeed * 1.5f, rocket.GetComponent<ProjectileSimple>().desiredForwardSpeed);
            Assert.Equal(BlastAttack.FalloffModel.None, rocket.GetComponent<ProjectileImpactExplosion>().falloffModel);
            Assert.Equal(0.5f, Projectile("CalreTix/LunarShardProjectile").GetComponent<ProjectileController>().procCoefficient);
            ProjectileImpactExplosion orb = Projectile("CalreTix/LunarWispBall").GetComponent<ProjectileImpactExplosion>();
            Assert.Same(Projectile("Prefabs/Custom/FirePillar"), orb.childrenProjectilePrefab);
            // The orb explodes with radius 12 and leaves one pillar at half its damage.
            Assert.Equal((12f, 1, 0.5f), (orb.blastRadius, orb.childrenCount, orb.childrenDamageCoefficient));
            Assert.Equal(10f, Projectile("Prefabs/Custom/FirePillar").GetComponent<ProjectileDotZone>().lifetime);
        }

        [Fact]
        public void SurvivorIsTheTunedLunarGolemWithItsFiveSkills()
        {
            Load();

            SurvivorDef survivor = ContentAddition.survivorDefs.Single();
            Assert.Equal("Lunar Chimera (Golem Form)", survivor.displayNameToken);
            Assert.Same(survivor.bodyPrefab, ContentAddition.bodyPrefabs.Single());
            Assert.Equal("CalreTix/PlayerLunarGolemDisplay", survivor.displayPrefab.name);
            Assert.Equal(0.3f, survivor.displayPrefab.transform.localScale.x, 5);
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Assert.Equal("PlayerLunarGolem", body.name);
            // Comparing tuples checks all five stats in one assert.
            Assert.Equal((12f, 200f, 16f, 9f, 1.45f), (body.baseDamage, body.baseMaxHealth, body.baseArmor, body.baseMoveSpeed, body.sprintingSpeedMultiplier));
            Assert.Equal(CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.SprintAnyDirection, body.bodyFlags);
            Assert.Equal(32, body.portraitIcon.width);
            Assert.Equal(0.65f, survivor.bodyPrefab.GetComponent<ModelLocator>().modelBaseTransform.localScale.x, 5);
            Assert.Equal(0.8f, survivor.bodyPrefab.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().Capsule.radius, 5);
            Assert.Equal(new Vector3(0f, -2f, -12f), survivor.bodyPrefab.GetComponent<CameraTargetParams>().cameraParams.data.idealLocalCameraPos);

            SkillLocator skills = survivor.bodyPrefab.GetComponent<SkillLocator>();
            // Each variant is written as skill name, activation state type and icon width, so one
            // string checks all three.
            string[] Variants(GenericSkill skill) => skill.skillFamily.variants.Select(variant => $"{variant.skillDef.skillName} {variant.skillDef.activationState.stateType.Name} {variant.skillDef.icon.texture.width}").ToArray();
            Assert.Equal(new[] { "LUNAR_CHARGE_PRIMARY LunarChargePrimary 16", "LUNAR_SPRINT_PRIMARY LunarSprintPrimary 16" }, Variants(skills.primary));
            Assert.Equal(new[] { "LUNAR_GOLEM_SECONDARY LunarGolemSecondary 16" }, Variants(skills.secondary));
            Assert.Equal(new[] { "LUNAR_GOLEM_UTILITY LunarGolemUtility 16" }, Variants(skills.utility));
            Assert.Equal(new[] { "LUNAR_GOLEM_SPECIAL LunarGolemSpecial 16" }, Variants(skills.special));
            // Five entity states are registered, in this order.
            Assert.Equal(new[] { "LunarChargePrimary", "LunarSprintPrimary", "LunarGolemSecondary", "LunarGolemUtility", "LunarGolemSpecial" }, ContentAddition.entityStates.Select(state => state.Name));
        }

        [Fact]
        public void TheLunarGolemMonsterKeepsItsOwnSkills()
        {
            Load();

            // The game's own prefab is loaded again to show that cloning it and giving the clone
            // new skill families left the monster's skills untouched.
            SkillLocator monster = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/LunarGolem/LunarGolemBody.prefab").WaitForCompletion().GetComponent<SkillLocator>();
            Assert.Equal("ChargeTwinShot", monster.primary.skillFamily.variants.Single().skillDef.skillName);
            Assert.Equal("FireTwinShots", monster.secondary.skillFamily.variants.Single().skillDef.skillName);
            // The monster has no utility slot; the survivor's utility slot exists only on the
            // clone.
            Assert.Null(monster.utility);
        }

        [Fact]
        public void PortraitStringIsDecodedThroughThePaletteFromTheBottomLeft()
        {
            Load();

            Texture2D portrait = (Texture2D)ContentAddition.survivorDefs.Single().bodyPrefab.GetComponent<CharacterBody>().portraitIcon;
            // Pixel (0, 0) is the bottom-left one, taken from the first character of the portrait
            // string through the palette.
            Assert.Equal(new Color(0.15f, 0.2f, 0.25f), portrait.GetPixel(0, 0));
            Assert.Equal(new Color(0f, 0f, 0f), portrait.GetPixel(1, 0));
            Assert.Equal(new Color(0.6f, 0.7f, 1f), portrait.GetPixel(4, 1));
            // The top-left pixel is fully transparent.
            Assert.Equal(0f, portrait.GetPixel(0, 31).a);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void PrimaryFiresFourRocketsFromTheMuzzles(int variant)
        {
            Load();
            Spawn();

            List<FireProjectileInfo> rockets = Rockets(variant);

            Assert.Equal(4, rockets.Count);
            Assert.All(rockets, rocket => Assert.Equal("CalreTix/SoulRocketProjectile", rocket.projectilePrefab.name));
            // Each rocket deals base damage 12 times 2 times 1.25, that is 30.
            Assert.All(rockets, rocket => Assert.Equal(12f * 2f * 1.25f, rocket.damage, 4));
            // Four distinct start positions show that each rocket leaves from a different muzzle.
            Assert.Equal(4, rockets.Select(rocket => rocket.position).Distinct().Count());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void PrimaryFiresTwelveShardsAtTheNearerEnemy(int variant)
        {
            Load();
            Spawn();

            List<FireProjectileInfo> shards = Shards(variant);

            Assert.Equal(12, shards.Count);
            Assert.All(shards, shard => Assert.Equal("CalreTix/LunarShardProjectile", shard.projectilePrefab.name));
            // Each shard deals 12 / 24 = 0.5, and every one homes on the nearer enemy.
            Assert.All(shards, shard => Assert.Equal(12f / 24f, shard.damage, 4));
            Assert.All(shards, shard => Assert.Same(nearEnemy, shard.target));
        }

        [Fact]
        public void SecondaryLeapsAndSlamsOnLanding()
        {
            Load();
            Spawn();
            float highest = 0f;

            BlastAttack blast = Slam(step => highest = Math.Max(highest, player.transform.position.y));

            // The leap rises above 10 units, lands back at y = 0, and only then slams at ground
            // height with radius 12 and 12 times 12 = 144 damage.
            Assert.True(highest > 10f);
            Assert.Equal(0f, player.transform.position.y);
            Assert.Equal((12f, 12f * 12f, 0f), (blast.radius, blast.baseDamage, blast.position.y));
            Assert.Equal(TeamIndex.Player, blast.teamIndex);
        }

        [Theory]
        [InlineData(1f, 0f, 1f, 0f)]
        [InlineData(0f, 0f, 0f, 1f)]
        public void UtilityDashesAlongTheMoveDirectionOrForward(float moveX, float moveZ, float expectedX, float expectedZ)
        {
            Load();
            Spawn();

            Play(skills => skills.utility, 0, step => player.GetComponent<InputBankTest>().moveVector = new Vector3(moveX, 0f, moveZ));

            Vector3 moved = player.transform.position;
            Assert.True(moved.magnitude > 10f);
            // Moving along +x dashes along +x; with a zero move vector the dash falls back to the
            // facing direction, +z.
            Assert.Equal(new Vector3(expectedX, 0f, expectedZ), moved.normalized);
        }

        [Fact]
        public void SpecialHoversAndFiresFourOrbsCarryingThePillar()
        {
            Load();
            Spawn();
            float highest = 0f;

            List<FireProjectileInfo> orbs = Orbs(step => highest = Math.Max(highest, player.transform.position.y));

            // The special lifts the body above 5 units while firing four orbs of 12 times 2 = 24
            // damage.
            Assert.True(highest > 5f);
            Assert.Equal(4, orbs.Count);
            Assert.All(orbs, orb => Assert.Equal(12f * 2f, orb.damage, 4));
            Assert.All(orbs, orb => Assert.Equal("Prefabs/Custom/FirePillar", orb.projectilePrefab.GetComponent<ProjectileImpactExplosion>().childrenProjectilePrefab.name));
        }

        /// <summary>
        /// The secondary maps the same numbers to other debuffs than the special does, and -1 and 9
        /// both fall back to the debuff of setting 1.
        /// </summary>
        [Theory]
        [InlineData(0, DamageType.Generic)]
        [InlineData(1, DamageType.LunarSecondaryRootOnHit)]
        [InlineData(2, DamageType.BleedOnHit)]
        [InlineData(3, DamageType.SlowOnHit)]
        [InlineData(4, DamageType.ArmorReductionOnHit)]
        [InlineData(5, DamageType.WeakOnHit)]
        [InlineData(6, DamageType.CrippleOnHit)]
        [InlineData(-1, DamageType.LunarSecondaryRootOnHit)]
        [InlineData(9, DamageType.LunarSecondaryRootOnHit)]
        public void SecondaryDebuffSettingReachesTheSlam(int setting, DamageType debuff)
        {
            Load($"[2 - Secondary]\nSecondary Attack Debuff Type = {setting}\n");
            Spawn();

            Assert.Equal(debuff | DamageType.Stun1s, Slam().damageType);
        }

        [Fact]
        public void DamageScalesAreReadFromTheConfigFile()
        {
            // Each scale is set to a different value so that each product below shows which
            // setting a skill reads.
            Load("[1 - Primary]\nLight Attack Damage Scale = 2\nHeavy Attack Damage Scale = 0.5\n[2 - Secondary]\nSecondary Attack Damage Scale = 3\n[4 - Special]\nSpecial Attack Damage Scale = 1.5\n");
            Spawn();

            // Rockets use the heavy scale: 30 times 0.5 = 15.
            Assert.Equal(12f * 2f * 1.25f * 0.5f, Rockets(0)[0].damage, 4);
            // Shards use the light scale: 0.5 times 2 = 1.
            Assert.Equal(12f / 24f * 2f, Shards(0)[0].damage, 4);
            // The slam becomes 144 times 3 = 432, and the orbs 24 times 1.5 = 36.
            Assert.Equal(12f * 12f * 3f, Slam().baseDamage, 4);
            Assert.Equal(12f * 2f * 1.5f, Orbs()[0].damage, 4);
        }
    }
}
