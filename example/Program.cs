/*
 * Runs the mod outside the game. It adds the plug-in, calls its Awake, then reads back from
 * ContentAddition's static lists the single survivor, its body's stats, every skill variant, and
 * the registered projectiles, effects and entity states. It then instantiates the body on the
 * Player team with two Monster-team HurtBoxes ahead and calls Play for a fixed list of slot and
 * variant pairs. Play takes the counts of the fired and spawned lists before each press and prints
 * only the entries added after. One player object serves every run, so its position and input
 * carry over.
 */
using System;
using System.Linq;
using BepInEx;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace CalreTix.Example
{
    // Does the host's part: BepInEx loads the plug-in, then the game lists what it registered and plays the survivor
    internal static class Program
    {
        private static void Main()
        {
            //As BepInEx does: the plug-in is a component of a GameObject, and its Awake runs
            MainPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<MainPlugin>();
            plugin.Awake();
            // Config was built in the BaseUnityPlugin constructor when AddComponent ran. Its file
            // is BepInEx/config/<GUID>.cfg under Paths.GameRootPath, which is the current folder
            // unless set, and the GUID comes from the plug-in's BepInPlugin attribute.
            Console.WriteLine($"\nSettings: {plugin.Config.ConfigFilePath}");

            // Single throws InvalidOperationException unless exactly one survivor was registered.
            // The lists are static, so a second Awake in the same process would add another
            // survivor and fail here.
            SurvivorDef survivor = ContentAddition.survivorDefs.Single();
            Console.WriteLine($"\nSurvivor: {survivor.displayNameToken}\n  {survivor.descriptionToken.Trim()}");
            CharacterBody body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Console.WriteLine($"Body: {body.name} ({body.baseNameToken}), flags {body.bodyFlags}");
            Console.WriteLine($"  damage {body.baseDamage} (+{body.levelDamage}/level), crit {body.baseCrit}, health {body.baseMaxHealth} (+{body.levelMaxHealth}/level), shield {body.baseMaxShield}, armor {body.baseArmor}, regen {body.baseRegen} (+{body.levelRegen}/level)");
            Console.WriteLine($"  move speed {body.baseMoveSpeed} (x{body.sprintingSpeedMultiplier} sprinting), acceleration {body.baseAcceleration}, jumps {body.baseJumpCount} of {body.baseJumpPower}, attack speed {body.baseAttackSpeed}");
            CapsuleCollider capsule = survivor.bodyPrefab.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().Capsule;
            CharacterCameraParamsData camera = survivor.bodyPrefab.GetComponent<CameraTargetParams>().cameraParams.data;
            Console.WriteLine($"  capsule radius {capsule.radius}, height {capsule.height}; camera {camera.idealLocalCameraPos}, pivot offset {camera.pivotVerticalOffset}; hit-stunned: {survivor.bodyPrefab.GetComponent<SetStateOnHurt>().canBeHitStunned}");
            Console.WriteLine($"  model scale {survivor.bodyPrefab.GetComponent<ModelLocator>().modelBaseTransform.localScale}, display model {survivor.displayPrefab.name} scale {survivor.displayPrefab.transform.localScale}, portrait {body.portraitIcon.width}x{body.portraitIcon.height}");

            SkillLocator skillLocator = survivor.bodyPrefab.GetComponent<SkillLocator>();
            // Pairs each slot's label with its GenericSkill; a null slot throws
            // NullReferenceException at skill.skillFamily.
            foreach ((string slot, GenericSkill skill) in new[] { ("Primary", skillLocator.primary), ("Secondary", skillLocator.secondary), ("Utility", skillLocator.utility), ("Special", skillLocator.special) })
            {
                // Every variant in the family is listed, not only the one at variantIndex. A
                // variant with no skillDef, icon or activation state type throws
                // NullReferenceException while its line is built.
                foreach (SkillFamily.Variant variant in skill.skillFamily.variants)
                {
                    SkillDef skillDef = variant.skillDef;
                    Console.WriteLine($"{slot}: {skillDef.skillName} \"{skillDef.skillNameToken}\" runs {skillDef.activationState.stateType.Name} on {skillDef.activationStateMachineName}, icon {skillDef.icon.texture.width}x{skillDef.icon.texture.height}");
                }
            }

            Console.WriteLine("\nProjectiles:");
            foreach (GameObject projectile in ContentAddition.projectilePrefabs)
            {
                Console.WriteLine($"  {projectile.name}: damage type {projectile.GetComponent<ProjectileDamage>().damageType}, proc {projectile.GetComponent<ProjectileController>().procCoefficient}");
                ProjectileImpactExplosion explosion = projectile.GetComponent<ProjectileImpactExplosion>();
                // A UnityEngine.Object converts to false when GetComponent found nothing, so only
                // projectiles that explode print this line.
                if (explosion)
                {
                    // childrenProjectilePrefab is only read when fireChildren is set, so an
                    // explosion that spawns no children may leave it null.
                    Console.WriteLine($"    blast radius {explosion.blastRadius}, falloff {explosion.falloffModel}" + (explosion.fireChildren ? $", {explosion.childrenCount} child {explosion.childrenProjectilePrefab.name} at {explosion.childrenDamageCoefficient}x damage" : ""));
                }
                ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
                if (simple)
                {
                    Console.WriteLine($"    speed {simple.desiredForwardSpeed}, oscillation {simple.oscillateMagnitude} at {simple.oscillateSpeed}, velocity over lifetime: {simple.enableVelocityOverLifetime}");
                }
                // A SphereCollider is taken to mean the projectile also steers, as on the tracking
                // bomb in GameAssets. One with a collider but no ProjectileSteerTowardTarget would
                // throw on rotationSpeed.
                if (projectile.GetComponent<SphereCollider>())
                {
                    Console.WriteLine($"    collider radius {projectile.GetComponent<SphereCollider>().radius}, steering {projectile.GetComponent<ProjectileSteerTowardTarget>().rotationSpeed}");
                }
                // The same pairing holds for ground zones: a ProjectileDotZone is expected to come
                // with an AlignToNormal, as on BrotherFirePillar in GameAssets.
                if (projectile.GetComponent<ProjectileDotZone>())
                {
                    Console.WriteLine($"    lifetime {projectile.GetComponent<ProjectileDotZone>().lifetime}, force {projectile.GetComponent<ProjectileDotZone>().forceVector}, align distance {projectile.GetComponent<AlignToNormal>().maxDistance}");
                }
            }
            Console.WriteLine($"Effects: {string.Join(", ", ContentAddition.effectPrefabs.Select(effect => effect.name))}");
            Console.WriteLine($"Entity states: {string.Join(", ", ContentAddition.entityStates.Select(state => state.Name))}");

            //As the game does: spawn the survivor on the player team, facing +z, with two enemies ahead
            GameObject player = UnityEngine.Object.Instantiate(survivor.bodyPrefab, Vector3.zero, Quaternion.identity);
            // Set after Instantiate so that the player and the enemies below are on different
            // teams, which team-mask filters such as BullseyeSearch compare.
            player.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
            // Near sits about 20.4 from the origin (the square root of 0 + 16 + 400) and Far about
            // 35.4 (the square root of 9 + 16 + 1225), so a search sorted by distance returns Near
            // first.
            Enemy("Near Lemurian", new Vector3(0f, 4f, 20f));
            Enemy("Far Lemurian", new Vector3(3f, 4f, 35f));
            InputBankTest input = player.GetComponent<InputBankTest>();

            // eachStep runs before every fixed step, so the state sees the input set for that
            // step. What it sets stays afterwards, so skill1.down is still true when the next run
            // starts.
            Play("\nPrimary, charge, key held", skills => skills.primary, 0, player, step => input.skill1.down = true);
            // The key is down for steps 0 to 9 and up from step 10. That is a release after 10
            // fixed steps, about 0.17 s at 60 steps per second.
            Play("Primary, charge, key let go early", skills => skills.primary, 0, player, step => input.skill1.down = step < 10);
            Play("Primary, mobile, standing", skills => skills.primary, 1, player, step => { });
            // Sprint is set in step 0, before the first FixedStep enters the state, so
            // BaseState.OnEnter already reads the sprinting moveSpeed. Play clears it at the end.
            Play("Primary, mobile, sprinting", skills => skills.primary, 1, player, step => player.GetComponent<CharacterBody>().isSprinting = true);
            Play("Secondary", skills => skills.secondary, 0, player, step => { });
            Play("Utility, moving right", skills => skills.utility, 0, player, step => input.moveVector = Vector3.right);
            // Clears the moveVector that the previous run left at Vector3.right.
            Play("Utility, no direction held", skills => skills.utility, 0, player, step => input.moveVector = Vector3.zero);
            Play("Special", skills => skills.special, 0, player, step => { });
        }

        /// <summary>
        /// Builds a bare target with only a position, the Monster team and a HurtBox, which are all
        /// that BullseyeSearch.RefreshCandidates looks at.
        /// </summary>
        private static void Enemy(string name, Vector3 position)
        {
            GameObject enemy = new GameObject(name);
            enemy.transform.position = position;
            enemy.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            enemy.AddComponent<HurtBox>();
        }

        //Presses the slot's key on the spawned body, steps the scene until its Weapon machine is back to its main state, and prints what the game was handed
        private static void Play(string title, Func<SkillLocator, GenericSkill> slot, int variant, GameObject player, Action<int> eachStep)
        {
            GenericSkill skill = slot(player.GetComponent<SkillLocator>());
            // Set before the press because skillDef reads variants[variantIndex]. An index past
            // the family's variants throws IndexOutOfRangeException at ExecuteIfReady.
            skill.variantIndex = variant;
            // The lists are static and only grow, so these counts let the Skip calls below print
            // just this run's additions.
            int projectiles = ProjectileManager.instance.fired.Count, blasts = BlastAttack.fired.Count, effects = EffectManager.spawned.Count;
            Vector3 start = player.transform.position;
            // Starts at the start height, so the printed rise is never negative.
            float highest = start.y;
            // First throws InvalidOperationException if the body has no machine named Weapon.
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(player, "Weapon");
            // This only queues the state, and the machine enters it in its next FixedUpdate inside
            // the loop. That is why the loop is a do-while: before that step the Weapon machine
            // can still be in its main state from the previous run, and a while check would end at
            // once.
            skill.ExecuteIfReady();
            int steps = 0;
            do
            {
                eachStep(steps++);
                // The loop relies on the skill's state returning the Weapon machine to its main
                // state at some point; until then it keeps stepping.
                Scene.FixedStep();
                highest = Math.Max(highest, player.transform.position.y);
            }
            while (!weapon.IsInMainState());

            // Only horizontal travel is reported: a move of (3, 5, 4) becomes (3, 0, 4) and prints
            // 5.0.
            Vector3 moved = player.transform.position - start;
            moved.y = 0f;
            // Time counts steps at 60 per second, so 90 steps print 1.50 s.
            Console.WriteLine($"{title}: {skill.skillDef.skillNameToken}, {steps / 60f:F2} s, rose {highest - start.y:F1}, moved {moved.magnitude:F1} to {player.transform.position}");
            // Groups this run's projectiles by prefab name, damage and target name, so four
            // identical shots at Near print as a single "4 x" line. A projectile with no target
            // groups under "none".
            foreach (var fired in ProjectileManager.instance.fired.Skip(projectiles).GroupBy(info => (info.projectilePrefab.name, info.damage, target: info.target ? info.target.name : "none")))
            {
                ProjectileImpactExplosion explosion = fired.First().projectilePrefab.GetComponent<ProjectileImpactExplosion>();
                Console.WriteLine($"  {fired.Count()} x {fired.Key.name}, damage {fired.Key.damage:0.##}, target {fired.Key.target}" + (explosion && explosion.fireChildren ? $", carrying {explosion.childrenProjectilePrefab.name}" : ""));
            }
            foreach (BlastAttack blast in BlastAttack.fired.Skip(blasts))
            {
                Console.WriteLine($"  blast at {blast.position}, radius {blast.radius}, damage {blast.baseDamage:0.##}, {blast.damageType}, team {blast.teamIndex}");
            }
            // DefaultIfEmpty prints "none" when the run spawned no effects.
            Console.WriteLine($"  effects: {string.Join(", ", EffectManager.spawned.Skip(effects).GroupBy(effect => effect.effectPrefab.name).Select(effect => $"{effect.Count()} x {effect.Key}").DefaultIfEmpty("none"))}");

            //The player lets go of sprint, and waits to be back on the ground
            player.GetComponent<CharacterBody>().isSprinting = false;
            // Each extra step lets CharacterMotor's gravity bring the body down to y = 0, so the
            // next run starts on the ground.
            while (!player.GetComponent<CharacterMotor>().isGrounded)
            {
                Scene.FixedStep();
            }
        }
    }
}
