/*
 * Runs the lunar golem survivor's skills as entity states: two primary variants, a leap-and-slam
 * secondary, a short dash utility and a four-orb special. Each state derives from BaseState. It
 * sets up timers and effects in OnEnter, advances by fixedAge in FixedUpdate, and hands control
 * back with SetNextStateToMain when its time is up. Damage multipliers come from MainPlugin config
 * entries and prefabs from Assets, both read when a state is constructed or entered. Projectiles
 * and blast attacks are spawned only on the authority, while sounds, flashes and charge effects
 * play on every instance running the state.
 */
using System;
using RoR2;
using RoR2.Projectile;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using EntityStates.LunarGolem;
using EntityStates.BrotherMonster.Weapon;
using RoR2.Orbs;

namespace CalreTix.Modules
{
    /// <summary>
    /// Groups the nested skill states; the class itself declares no fields or methods.
    /// </summary>
    internal static class Skills
    {

		/// <summary>
		/// Primary that picks its attack once, on entry. Sprinting gives a burst of twelve shards
		/// that may lock onto a target; otherwise it fires a charged volley of four cannon shots.
		/// The choice is stored in attackType and does not change afterwards.
		/// </summary>
		public class LunarSprintPrimary : EntityStates.BaseState
		{
			/// <summary>
			/// Multiplier applied on top of FireTwinShots.damageCoefficient for each cannon shot;
			/// with the config value at 1 it is 1.25. It is read from config each time an instance
			/// is constructed.
			/// </summary>
			public float heavyDamage = 1.25f * MainPlugin.configPrimaryHDamage.Value;
			/// <summary>
			/// Fraction of body damage per shard. With the config value at 1, each of the 12 shards
			/// deals 1/24, so a full burst totals half of body damage before crits.
			/// </summary>
			public float lightDamage = (1f/24) * MainPlugin.configPrimaryLDamage.Value;
			/// <summary>
			/// Spread cone in degrees handed to Util.ApplySpread for each shard.
			/// </summary>
			public float maxSpread = 8f;
			/// <summary>
			/// duration is totalDuration divided by attack speed, and chargeDuration is 40% of it;
			/// at attack speed 1.25 that gives 2 / 1.25 = 1.6 s in total and 0.64 s of charge.
			/// </summary>
			private float duration = 0f;
			private float chargeDuration = 0f;
			private float totalDuration = 2f;
			/// <summary>
			/// Charge particle objects parented under the four muzzles; they are created only in
			/// cannon mode, so they stay null in shard mode.
			/// </summary>
			private GameObject chargeEffectLT;
			private GameObject chargeEffectRT;
			private GameObject chargeEffectLB;
			private GameObject chargeEffectRB;
			private int attackType = 0; // 0 = bullets. 1 = shards
			/// <summary>
			/// Shards still to fire; set to 12 only when shard mode is chosen.
			/// </summary>
			private int needleCounter = 0;
			/// <summary>
			/// Countdown to the next shard; a shard fires whenever it is at or below zero.
			/// </summary>
			private float needleTimer = 0f;
			private HurtBox target;
			private bool foundTarget = false;
			/// <summary>
			/// Cycles 0 to 3 to rotate shards through the LT, RT, LB and RB muzzles.
			/// </summary>
			private int muzzleIndex = 0;
			/// <summary>
			/// Keeps the cannon volley to a single firing, because the charge-time condition stays
			/// true on every later tick.
			/// </summary>
			private bool hasFired = false;
			
			/// <summary>
			/// Projectile prefabs from Assets, looked up on entry.
			/// </summary>
			private GameObject myCannon;
			private GameObject myShard;

			/// <summary>
			/// Computes the timings, then branches on sprint state. Sprinting arms the shard burst;
			/// otherwise the charge gesture and sound play and one charge effect is spawned per
			/// muzzle. Aim mode is started in both cases.
			/// </summary>
			public override void OnEnter()
			{
				base.OnEnter();
				this.duration = this.totalDuration / this.attackSpeedStat;
				this.chargeDuration = this.duration * 0.4f;
				myCannon = Assets.lunarGolemCannonProjectile;
				myShard = Assets.lunarGolemShardProjectile;

				// Sprint is sampled only here, so letting go of sprint later does not switch
				// modes.
				if (base.characterBody.isSprinting)
				{
					attackType = 1;
					needleCounter = 12;
				}
                else
				{

					// The charge gesture length equals chargeDuration, so the animation ends as
					// the volley fires.
					base.PlayCrossfade("Gesture, Additive", "ChargeTwinShot", "TwinShot.playbackRate", this.chargeDuration, 0.1f);
					// Passes 1.4 × attackSpeedStat as the sound's attack-speed value.
					Util.PlayAttackSpeedSound(ChargeTwinShot.chargeSoundString, base.gameObject, 1.4f * this.attackSpeedStat);
					ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
					Transform muzzleLT = childLocator.FindChild("MuzzleLT");
					Transform muzzleRT = childLocator.FindChild("MuzzleRT");
					Transform muzzleLB = childLocator.FindChild("MuzzleLB");
					Transform muzzleRB = childLocator.FindChild("MuzzleRB");
					// One charge effect per muzzle, spawned at the muzzle's position and rotation
					// and then parented to it so it follows the model while charging.
					this.chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleLT.position, muzzleLT.rotation);
					this.chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleRT.position, muzzleRT.rotation);
					this.chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleLB.position, muzzleLB.rotation);
					this.chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleRB.position, muzzleRB.rotation);
					this.chargeEffectLT.transform.parent = muzzleLT;
					this.chargeEffectRT.transform.parent = muzzleRT;
					this.chargeEffectLB.transform.parent = muzzleLB;
					this.chargeEffectRB.transform.parent = muzzleRB;
					// Stretches each effect's particle lifetime to the charge time so it lasts
					// until the volley.
					this.chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
					this.chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
					this.chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
					this.chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;

				}
				base.StartAimMode(2f, false);
			}

			/// <summary>
			/// Runs the chosen mode each tick, then counts the shard timer down and, on the
			/// authority, ends the state once duration has passed. Shard spacing and duration both
			/// scale by 1 / attackSpeedStat, so the 12 shards span about 1.1 / attackSpeedStat
			/// seconds of the 2 / attackSpeedStat window.
			/// </summary>
			public override void FixedUpdate()
			{
				base.FixedUpdate();

				if(attackType == 0)
                {

					// Fires once the charge time has elapsed; hasFired limits this to a single
					// volley.
					if (base.fixedAge >= this.chargeDuration && !hasFired)
					{
						// Projectile spawning is limited to the authority; the effects after this
						// block run on every instance.
						if (base.isAuthority)
						{
							Ray aimRay = base.GetAimRay();
							// Muzzles are resolved through the FireTwinShots muzzle names, the
							// same names used for the flashes further down.
							ChildLocator childLocator = base.modelLocator.modelTransform.GetComponent<ChildLocator>();
							int childIndexLT = childLocator.FindChildIndex(FireTwinShots.leftMuzzleTop);
							int childIndexRT = childLocator.FindChildIndex(FireTwinShots.rightMuzzleTop);
							int childIndexLB = childLocator.FindChildIndex(FireTwinShots.leftMuzzleBot);
							int childIndexRB = childLocator.FindChildIndex(FireTwinShots.rightMuzzleBot);
							Transform muzzleLT = childLocator.FindChild(childIndexLT);
							Transform muzzleRT = childLocator.FindChild(childIndexRT);
							Transform muzzleLB = childLocator.FindChild(childIndexLB);
							Transform muzzleRB = childLocator.FindChild(childIndexRB);
							// Template shared by the four shots; its corePosition is replaced by
							// each muzzle position below. Damage is body damage ×
							// FireTwinShots.damageCoefficient × heavyDamage.
							FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
							{
								position = base.characterBody.corePosition,
								rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
								crit = base.characterBody.RollCrit(),
								damage = base.characterBody.damage * FireTwinShots.damageCoefficient * heavyDamage,
								damageColorIndex = DamageColorIndex.Default,
								owner = base.gameObject,
								procChainMask = default(ProcChainMask),
								force = 150f,
								useFuseOverride = false,
								useSpeedOverride = false,
								target = null,
								projectilePrefab = myCannon
							};
							// Four copies of the template, each then given its own muzzle
							// position.
							FireProjectileInfo fireProjectileInfoLT = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoRT = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoLB = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoRB = fireProjectileInfo;
							fireProjectileInfoLT.position = muzzleLT.position;
							fireProjectileInfoRT.position = muzzleRT.position;
							fireProjectileInfoLB.position = muzzleLB.position;
							fireProjectileInfoRB.position = muzzleRB.position;
							// Right-side shots use Vector3.down as the up vector, so they are
							// rolled 180° relative to the left ones while still flying along the
							// aim direction.
							fireProjectileInfoRT.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
							fireProjectileInfoRB.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoLT);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoRT);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoLB);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoRB);
							float recoilAmplitude = 1f;
							// Fixed recoil kick with an amplitude of 1.
							base.AddRecoil(-0.4f * recoilAmplitude, -0.8f * recoilAmplitude, -0.3f * recoilAmplitude, 0.3f * recoilAmplitude);
						}
						// Charge effects are removed once the volley leaves; the check passes only
						// when all four still exist.
						if (chargeEffectLT && chargeEffectRT && chargeEffectLB && chargeEffectRB)
						{
							EntityState.Destroy(chargeEffectLT);
							EntityState.Destroy(chargeEffectRT);
							EntityState.Destroy(chargeEffectLB);
							EntityState.Destroy(chargeEffectRB);
						}
						// Scales the Assets objects themselves to half size, so every spawn of
						// these prefabs after this point uses that scale.
						GameObject myMuzzle = Assets.lunarGolemMiniMuzzle;
						myMuzzle.transform.localScale = Vector3.one * 0.5f;
						GameObject myDust = Assets.lunarGolemMiniDust;
						myDust.transform.localScale = Vector3.one * 0.5f;
						// Flashes at all four muzzles, plus a dust effect at the Head child.
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.leftMuzzleTop, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.rightMuzzleTop, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.leftMuzzleBot, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.rightMuzzleBot, false);
						EffectManager.SimpleMuzzleFlash(myDust, base.gameObject, "Head", false);
						Util.PlaySound(FireTwinShots.attackSoundString, base.gameObject);
						// Fire gesture stretched over the whole state duration.
						PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
						hasFired = true;
					}

				}
				else if(attackType == 1)
                {

					// Fires as many shards as the timer allows in this tick. Each shard adds 0.1 /
					// attackSpeedStat to the timer and the timer drops 1/60 per tick, so at attack
					// speed 1 a shard leaves about every six ticks. When the interval is shorter
					// than a tick, the loop can fire two shards in one tick to catch up.
					while (needleTimer <= 0 && needleCounter > 0)
					{
						if (base.isAuthority)
						{
							Ray aimRay = GetAimRay();

							// auto aim
							foundTarget = false;
							Quaternion rotation = Quaternion.LookRotation(aimRay.direction);
							// Searches up to 150 units ahead, within 15° of the aim ray, for
							// hurtboxes on any non-neutral team except this body's own, nearest
							// first.
							BullseyeSearch bullseyeSearch = new BullseyeSearch();
							bullseyeSearch.searchOrigin = aimRay.origin;
							bullseyeSearch.searchDirection = aimRay.direction;
							bullseyeSearch.maxDistanceFilter = 150f;
							bullseyeSearch.maxAngleFilter = 15f;
							bullseyeSearch.teamMaskFilter = TeamMask.allButNeutral;
							bullseyeSearch.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(base.gameObject));
							bullseyeSearch.sortMode = BullseyeSearch.SortMode.Distance;
							bullseyeSearch.RefreshCandidates();
							// Takes the nearest result, or null when there is none.
							target = bullseyeSearch.GetResults().FirstOrDefault<HurtBox>();
							if (target)
							{
								foundTarget = true;
							}
							if (foundTarget)
							{
								if (target)
								{
									// With a target, the shard is pointed from the ray origin
									// straight at it rather than along the aim ray.
									rotation = Util.QuaternionSafeLookRotation(target.transform.position - aimRay.origin);
								}
							}
							aimRay.direction = Util.ApplySpread(aimRay.direction, 0f, maxSpread, 4f, 4f, 0f, 0f);

							FireProjectileInfo fireProjectileInfo = new FireProjectileInfo();

							// Muzzles are looked up by their literal child names for every shard.
							ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
							Transform muzzleLT = childLocator.FindChild("MuzzleLT");
							Transform muzzleRT = childLocator.FindChild("MuzzleRT");
							Transform muzzleLB = childLocator.FindChild("MuzzleLB");
							Transform muzzleRB = childLocator.FindChild("MuzzleRB");
							// Position and flash follow muzzleIndex; for example, index 2 fires
							// from MuzzleLB. The index wraps to 0 after 3, so the 12 shards go
							// round the four muzzles three times.
							if (muzzleIndex == 0)
                            {
								fireProjectileInfo.position = muzzleLT.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLT", true);
							}
							if (muzzleIndex == 1)
                            {
								fireProjectileInfo.position = muzzleRT.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRT", true);
							}
							if (muzzleIndex == 2)
							{
								fireProjectileInfo.position = muzzleLB.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLB", true);
							}
							if (muzzleIndex == 3)
							{
								fireProjectileInfo.position = muzzleRB.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRB", true);
							}
							muzzleIndex++;
							if(muzzleIndex >= 4)
                            {
								muzzleIndex = 0;
                            }
							fireProjectileInfo.rotation = rotation;
							fireProjectileInfo.crit = base.characterBody.RollCrit();
							// Per-shard damage is body damage × lightDamage; unlike the cannon, no
							// FireTwinShots coefficient is applied.
							fireProjectileInfo.damage = base.characterBody.damage * lightDamage;
							fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
							fireProjectileInfo.owner = base.gameObject;
							fireProjectileInfo.procChainMask = default(ProcChainMask);
							// Shards carry no knockback force.
							fireProjectileInfo.force = 0f;
							fireProjectileInfo.useFuseOverride = false;
							fireProjectileInfo.useSpeedOverride = false;
							fireProjectileInfo.target = null;
							// The found target is passed to the projectile; without one, target
							// stays null.
							if(foundTarget)
                            {
								if (target)
								{
									fireProjectileInfo.target = target.gameObject;
								}
							}
							fireProjectileInfo.projectilePrefab = myShard;
							ProjectileManager.instance.FireProjectile(fireProjectileInfo);
						}

						// Sound, timer and counter updates run on every instance, so the burst
						// advances the same way on and off the authority.
						Util.PlaySound(FireLunarShards.fireSound, base.gameObject);
						needleTimer += 0.1f / attackSpeedStat;
						needleCounter--;
					}

				}
				// Counts down 1/60 on every FixedUpdate call, whatever the mode.
				needleTimer -= 1f / 60f;
				// Only the authority switches back to the main state.
				if (base.isAuthority && base.fixedAge >= this.duration)
				{
					outer.SetNextStateToMain();
				}
				
			}

			/// <summary>
			/// Destroys the charge effects if they are still present, which covers an interruption
			/// before the volley; the check requires all four to exist.
			/// </summary>
			public override void OnExit()
			{
				if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
				{
					EntityState.Destroy(this.chargeEffectLT);
					EntityState.Destroy(this.chargeEffectRT);
					EntityState.Destroy(this.chargeEffectLB);
					EntityState.Destroy(this.chargeEffectRB);
				}
				base.OnExit();
			}

			/// <summary>
			/// Reports PrioritySkill as the minimum interrupt priority for this state.
			/// </summary>
			public override InterruptPriority GetMinimumInterruptPriority()
			{
				return InterruptPriority.PrioritySkill;
			}
		}

		//Copy of same attack, but can choose attack mode in animation
		public class LunarChargePrimary : EntityStates.BaseState
		{
			/// <summary>
			/// Same multipliers as LunarSprintPrimary: 1.25 × config for each cannon shot and 1/24
			/// × config of body damage per shard.
			/// </summary>
			public float heavyDamage = 1.25f * MainPlugin.configPrimaryHDamage.Value;
			public float lightDamage = (1f / 24) * MainPlugin.configPrimaryLDamage.Value;
			public float maxSpread = 8f;

			private float duration = 0f;
			private float chargeDuration = 0f;
			private float totalDuration = 2f;
			private GameObject chargeEffectLT;
			private GameObject chargeEffectRT;
			private GameObject chargeEffectLB;
			private GameObject chargeEffectRB;
			private int attackType = 0; // 0 = bullets. 1 = shards
			/// <summary>
			/// Preset to 12 here because shard mode is entered partway through the state, by
			/// releasing the button, rather than chosen on entry.
			/// </summary>
			private int needleCounter = 12;
			private float needleTimer = 0f;
			private HurtBox target;
			private bool foundTarget = false;
			private int muzzleIndex = 0;
			private bool hasFired = false;

			private GameObject myCannon;
			private GameObject myShard;

			/// <summary>
			/// Always starts the charge: the sound, four muzzle charge effects lasting
			/// chargeDuration, and aim mode. Unlike the sprint variant, no charge crossfade is
			/// played.
			/// </summary>
			public override void OnEnter()
			{
				base.OnEnter();
				// At attack speed 1, the state lasts 2 s with 0.8 s of charge.
				this.duration = this.totalDuration / this.attackSpeedStat;
				this.chargeDuration = this.duration * 0.4f;
				myCannon = Assets.lunarGolemCannonProjectile;
				myShard = Assets.lunarGolemShardProjectile;

				Util.PlayAttackSpeedSound(ChargeTwinShot.chargeSoundString, base.gameObject, 1.4f * this.attackSpeedStat);
				ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
				Transform muzzleLT = childLocator.FindChild("MuzzleLT");
				Transform muzzleRT = childLocator.FindChild("MuzzleRT");
				Transform muzzleLB = childLocator.FindChild("MuzzleLB");
				Transform muzzleRB = childLocator.FindChild("MuzzleRB");
				this.chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleLT.position, muzzleLT.rotation);
				this.chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleRT.position, muzzleRT.rotation);
				this.chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleLB.position, muzzleLB.rotation);
				this.chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(ChargeTwinShot.effectPrefab, muzzleRB.position, muzzleRB.rotation);
				this.chargeEffectLT.transform.parent = muzzleLT;
				this.chargeEffectRT.transform.parent = muzzleRT;
				this.chargeEffectLB.transform.parent = muzzleLB;
				this.chargeEffectRB.transform.parent = muzzleRB;
				this.chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
				this.chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
				this.chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;
				this.chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.chargeDuration;

				base.StartAimMode(2f, false);
			}

			public override void FixedUpdate()
			{
				base.FixedUpdate();

				if(attackType == 0)
                {
					//if player release fire button, change to shard mode
					if (base.fixedAge < this.chargeDuration && !base.inputBank.skill1.down)
					{
						// Releasing primary before chargeDuration switches to shards for the rest
						// of the state. Once chargeDuration is reached, the button no longer
						// matters, because the volley fires.
						attackType = 1;

						// The charge effects are dropped at the switch so they do not keep playing
						// during the shard burst.
						if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
						{
							EntityState.Destroy(this.chargeEffectLT);
							EntityState.Destroy(this.chargeEffectRT);
							EntityState.Destroy(this.chargeEffectLB);
							EntityState.Destroy(this.chargeEffectRB);
						}
					}
					// Button held through the whole charge: fires the same four-cannon volley as
					// LunarSprintPrimary, once, guarded by hasFired.
					if (base.fixedAge >= this.chargeDuration && !hasFired)
					{
						/// START PRIMARY COPY
						if (base.isAuthority)
						{
							Ray aimRay = base.GetAimRay();
							ChildLocator childLocator = base.modelLocator.modelTransform.GetComponent<ChildLocator>();
							int childIndexLT = childLocator.FindChildIndex(FireTwinShots.leftMuzzleTop);
							int childIndexRT = childLocator.FindChildIndex(FireTwinShots.rightMuzzleTop);
							int childIndexLB = childLocator.FindChildIndex(FireTwinShots.leftMuzzleBot);
							int childIndexRB = childLocator.FindChildIndex(FireTwinShots.rightMuzzleBot);
							Transform muzzleLT = childLocator.FindChild(childIndexLT);
							Transform muzzleRT = childLocator.FindChild(childIndexRT);
							Transform muzzleLB = childLocator.FindChild(childIndexLB);
							Transform muzzleRB = childLocator.FindChild(childIndexRB);
							// Template whose corePosition is overwritten per muzzle; damage is
							// body damage × FireTwinShots.damageCoefficient × heavyDamage.
							FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
							{
								position = base.characterBody.corePosition,
								rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
								crit = base.characterBody.RollCrit(),
								damage = base.characterBody.damage * FireTwinShots.damageCoefficient * heavyDamage,
								damageColorIndex = DamageColorIndex.Default,
								owner = base.gameObject,
								procChainMask = default(ProcChainMask),
								force = 150f,
								useFuseOverride = false,
								useSpeedOverride = false,
								target = null,
								projectilePrefab = myCannon
							};
							// Four copies of the template, each given its own muzzle position
							// next.
							FireProjectileInfo fireProjectileInfoLT = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoRT = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoLB = fireProjectileInfo;
							FireProjectileInfo fireProjectileInfoRB = fireProjectileInfo;
							fireProjectileInfoLT.position = muzzleLT.position;
							fireProjectileInfoRT.position = muzzleRT.position;
							fireProjectileInfoLB.position = muzzleLB.position;
							fireProjectileInfoRB.position = muzzleRB.position;
							// Right muzzles use Vector3.down as up, rolling those shots 180°
							// against the left ones.
							fireProjectileInfoRT.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
							fireProjectileInfoRB.rotation = Util.QuaternionSafeLookRotation(aimRay.direction, Vector3.down);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoLT);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoRT);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoLB);
							ProjectileManager.instance.FireProjectile(fireProjectileInfoRB);
							float recoilAmplitude = 1f;
							base.AddRecoil(-0.4f * recoilAmplitude, -0.8f * recoilAmplitude, -0.3f * recoilAmplitude, 0.3f * recoilAmplitude);
						}
						// Removes the charge effects after the volley, but only when all four
						// still exist.
						if (chargeEffectLT && chargeEffectRT && chargeEffectLB && chargeEffectRB)
						{
							EntityState.Destroy(chargeEffectLT);
							EntityState.Destroy(chargeEffectRT);
							EntityState.Destroy(chargeEffectLB);
							EntityState.Destroy(chargeEffectRB);
						}
						// Scales the Assets objects themselves to half size, affecting every later
						// spawn of them.
						GameObject myMuzzle = Assets.lunarGolemMiniMuzzle;
						myMuzzle.transform.localScale = Vector3.one * 0.5f;
						GameObject myDust = Assets.lunarGolemMiniDust;
						myDust.transform.localScale = Vector3.one * 0.5f;
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.leftMuzzleTop, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.rightMuzzleTop, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.leftMuzzleBot, false);
						EffectManager.SimpleMuzzleFlash(myMuzzle, base.gameObject, FireTwinShots.rightMuzzleBot, false);
						EffectManager.SimpleMuzzleFlash(myDust, base.gameObject, "Head", false);
						Util.PlaySound(FireTwinShots.attackSoundString, base.gameObject);
						// Fire gesture stretched over the full state duration.
						PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
						/// END PRIMARY COPY
						hasFired = true;
					}

				}
				// A separate if rather than else-if, so shards start in the same tick the button
				// release is detected.
				if (attackType == 1)
				{
					// Same shard loop as the sprint variant: 0.1 / attackSpeedStat between shards,
					// 12 in total.
					while (needleTimer <= 0 && needleCounter > 0)
					{
						if (base.isAuthority)
						{
							Ray aimRay = GetAimRay();

							// auto aim
							foundTarget = false;
							Quaternion rotation = Quaternion.LookRotation(aimRay.direction);
							BullseyeSearch bullseyeSearch = new BullseyeSearch();
							bullseyeSearch.searchOrigin = aimRay.origin;
							bullseyeSearch.searchDirection = aimRay.direction;
							bullseyeSearch.maxDistanceFilter = 150f;
							bullseyeSearch.maxAngleFilter = 15f;
							bullseyeSearch.teamMaskFilter = TeamMask.allButNeutral;
							// Removes the body's own team from the all-but-neutral mask, leaving
							// only opposing teams.
							bullseyeSearch.teamMaskFilter.RemoveTeam(TeamComponent.GetObjectTeam(base.gameObject));
							bullseyeSearch.sortMode = BullseyeSearch.SortMode.Distance;
							bullseyeSearch.RefreshCandidates();
							// Nearest hurtbox within 150 units and 15° of the aim ray, or null.
							target = bullseyeSearch.GetResults().FirstOrDefault<HurtBox>();
							if (target)
							{
								foundTarget = true;
							}
							if (foundTarget)
							{
								if (target)
								{
									// Aims straight from the ray origin at the target when one was
									// found.
									rotation = Util.QuaternionSafeLookRotation(target.transform.position - aimRay.origin);
								}
							}
							aimRay.direction = Util.ApplySpread(aimRay.direction, 0f, maxSpread, 4f, 4f, 0f, 0f);

							FireProjectileInfo fireProjectileInfo = new FireProjectileInfo();

							ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
							Transform muzzleLT = childLocator.FindChild("MuzzleLT");
							Transform muzzleRT = childLocator.FindChild("MuzzleRT");
							Transform muzzleLB = childLocator.FindChild("MuzzleLB");
							Transform muzzleRB = childLocator.FindChild("MuzzleRB");
							// Rotates through LT, RT, LB and RB, wrapping after index 3.
							if (muzzleIndex == 0)
							{
								fireProjectileInfo.position = muzzleLT.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLT", true);
							}
							if (muzzleIndex == 1)
							{
								fireProjectileInfo.position = muzzleRT.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRT", true);
							}
							if (muzzleIndex == 2)
							{
								fireProjectileInfo.position = muzzleLB.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleLB", true);
							}
							if (muzzleIndex == 3)
							{
								fireProjectileInfo.position = muzzleRB.position;
								EffectManager.SimpleMuzzleFlash(FireLunarShards.muzzleFlashEffectPrefab, base.gameObject, "MuzzleRB", true);
							}
							muzzleIndex++;
							if (muzzleIndex >= 4)
							{
								muzzleIndex = 0;
							}
							fireProjectileInfo.rotation = rotation;
							fireProjectileInfo.crit = base.characterBody.RollCrit();
							// Body damage × lightDamage per shard, with no knockback.
							fireProjectileInfo.damage = base.characterBody.damage * lightDamage;
							fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
							fireProjectileInfo.owner = base.gameObject;
							fireProjectileInfo.procChainMask = default(ProcChainMask);
							fireProjectileInfo.force = 0f;
							fireProjectileInfo.useFuseOverride = false;
							fireProjectileInfo.useSpeedOverride = false;
							fireProjectileInfo.target = null;
							// Hands the found target to the projectile; otherwise target stays
							// null.
							if (foundTarget)
							{
								if (target)
								{
									fireProjectileInfo.target = target.gameObject;
								}
							}
							fireProjectileInfo.projectilePrefab = myShard;
							ProjectileManager.instance.FireProjectile(fireProjectileInfo);
						}

						// Runs on every instance, like the timer and counter updates.
						Util.PlaySound(FireLunarShards.fireSound, base.gameObject);
						needleTimer += 0.1f / attackSpeedStat;
						needleCounter--;
					}

				}
				// Here the timer counts down only in shard mode, so it is still zero when the
				// switch happens and the first shard fires on that tick.
				if (attackType == 1)
				{
					needleTimer -= 1f / 60f;
				}
				// Only the authority returns to the main state once duration has passed.
				if (base.isAuthority && base.fixedAge >= this.duration)
				{
					outer.SetNextStateToMain();
				}

			}

			/// <summary>
			/// Destroys the charge effects if all four still exist, covering an interruption during
			/// the charge.
			/// </summary>
			public override void OnExit()
			{
				if (this.chargeEffectLT && this.chargeEffectRT && this.chargeEffectLB && this.chargeEffectRB)
				{
					EntityState.Destroy(this.chargeEffectLT);
					EntityState.Destroy(this.chargeEffectRT);
					EntityState.Destroy(this.chargeEffectLB);
					EntityState.Destroy(this.chargeEffectRB);
				}
				base.OnExit();
			}

			/// <summary>
			/// Reports PrioritySkill as the minimum interrupt priority for this state.
			/// </summary>
			public override InterruptPriority GetMinimumInterruptPriority()
			{
				return InterruptPriority.PrioritySkill;
			}
		}

		/// <summary>
		/// Jump-and-slam: launches upward, forces a fast drop after a short rise, and deals a
		/// stunning blast with a configurable on-hit effect when the body lands.
		/// </summary>
		public class LunarGolemSecondary : EntityStates.BaseState
		{

			/// <summary>
			/// Rise time is 0.5 / attackSpeedStat, which is 0.25 s at attack speed 2. maxDuration
			/// is a flat 5 s cap for the case where the body never touches ground.
			/// </summary>
			private float duration;
			private float totalDuration = 0.5f;
			private float maxDuration = 5f;
			/// <summary>
			/// Blast coefficient, multiplied by damageStat at landing; it is 12 with the config
			/// value at 1.
			/// </summary>
			private float damage = 12f * MainPlugin.configSecondaryDamage.Value;
			private DamageType debuffType;
			/// <summary>
			/// Compared against whole numbers in OnEnter. Any value outside the listed IDs,
			/// including a fraction such as 2.5, falls back to the lunar root type.
			/// </summary>
			private float debuffID = MainPlugin.configSecondaryDebuff.Value;
			//0 = default
			//1 = lunar detonate
			//2 = bleed
			//3 = frost
			//4 = mineral
			//5 = blight
			//6 = cripple

			private bool hasJumped = false;
			/// <summary>
			/// The fall and landing flags step the state through rise, drop and landing in that
			/// order.
			/// </summary>
			private bool startedFall = false;
			private bool hasLanded = false;
			/// <summary>
			/// fixedAge at the moment of landing; the exit waits postLandDuration / attackSpeedStat
			/// after it.
			/// </summary>
			private float adjustedDuration = 0f;
			private float postLandDuration = 0.1f;
			private GameObject smallSlam;

			/// <summary>
			/// Sets the rise time, prepares the slam effect and resolves debuffID into a
			/// DamageType.
			/// </summary>
			public override void OnEnter()
			{
				base.OnEnter();

				this.duration = this.totalDuration / this.attackSpeedStat;
				// Scales the Assets object itself to a quarter, affecting every later spawn of it.
				smallSlam = Assets.lunarGolemSlamEffect;
				smallSlam.transform.localScale = Vector3.one * 0.25f;

				if(debuffID == 0)
                {
					debuffType = DamageType.Generic;
				}
				else if(debuffID == 1)
                {
					debuffType = DamageType.LunarSecondaryRootOnHit;
				}
				else if(debuffID == 2)
                {
					debuffType = DamageType.BleedOnHit;
				}
				else if(debuffID == 3)
                {
					debuffType = DamageType.SlowOnHit;
				}
				else if(debuffID == 4)
                {
					debuffType = DamageType.ArmorReductionOnHit;
				}
				else if(debuffID == 5)
                {
					debuffType = DamageType.WeakOnHit;
				}
				else if(debuffID == 6)
                {
					debuffType = DamageType.CrippleOnHit;
				}
				else
                {
					// Fallback for IDs outside 0 to 6; it is the same type as ID 1.
					debuffType = DamageType.LunarSecondaryRootOnHit;
				}

			}

			public override void FixedUpdate()
			{
				base.FixedUpdate();

				// The jump happens on the first tick rather than in OnEnter. ForceUnground
				// releases the motor from the ground before the upward speed of 50 is set.
				if(!this.hasJumped)
                {
					hasJumped = true;
					EffectManager.SimpleEffect(EntityStates.BrotherMonster.BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.down), false);
					Util.PlaySound(EntityStates.BrotherMonster.BaseSlideState.soundString, base.gameObject); //Subject to change
					this.characterMotor.Motor.ForceUnground();
					characterMotor.velocity.y = 50f;
				}
				// After the rise, velocity is set to 100 downward and fall damage is switched off
				// for the landing.
				if (base.fixedAge >= this.duration && !startedFall)
				{
					startedFall = true;
					EffectManager.SimpleEffect(EntityStates.BrotherMonster.BaseSlideState.slideEffectPrefab, base.characterBody.corePosition, Quaternion.LookRotation(Vector3.up), false);
					characterMotor.velocity.y = -100f;
					base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
				}
				// Landing is checked on each tick after the drop starts.
				if (startedFall && !hasLanded)
				{
					if(base.isGrounded)
                    {
						hasLanded = true;
						// Stops all motion and zeroes walk speed so the body stays put for the
						// short post-landing window; OnExit restores walk speed to 1.
						characterMotor.velocity = Vector3.zero;
						this.characterMotor.walkSpeedPenaltyCoefficient = 0f;
						EffectManager.SimpleEffect(smallSlam, base.characterBody.footPosition, Quaternion.identity, false);
						Util.PlaySound(EntityStates.BrotherMonster.ExitSkyLeap.soundString, base.gameObject); //Subject to change
						if (base.isAuthority)
						{
							// Blast with radius 12, no falloff, proc coefficient 1, force 200 and
							// this body's team; the debuff type is combined with a one-second
							// stun. At damageStat 15 and config 1, each target in range takes 12 ×
							// 15 = 180 before crits.
							BlastAttack blastAttack = new BlastAttack();
							blastAttack.attacker = base.gameObject;
							blastAttack.baseDamage = this.damage * base.damageStat;
							blastAttack.baseForce = 200f;
							blastAttack.crit = base.RollCrit();
							blastAttack.damageType = this.debuffType | DamageType.Stun1s;
							blastAttack.falloffModel = BlastAttack.FalloffModel.None;
							blastAttack.inflictor = base.gameObject;
							blastAttack.position = base.characterBody.footPosition;
							blastAttack.procCoefficient = 1f;
							blastAttack.radius = 12f;
							blastAttack.teamIndex = base.GetTeam();
							blastAttack.Fire();
							
						}
						// Records the landing time that the exit delay is measured from.
						adjustedDuration = base.fixedAge;

					}
				}
				// After landing, the state waits postLandDuration / attackSpeedStat (0.1 s at
				// attack speed 1); without a landing, the 5 s cap ends it. Unlike the other states
				// here, this check is not limited to the authority.
				if(hasLanded && base.fixedAge >= adjustedDuration + postLandDuration / attackSpeedStat)
				{
					this.outer.SetNextStateToMain();
				}
				else if(base.fixedAge >= maxDuration)
                {
					this.outer.SetNextStateToMain();
				}

			}

			/// <summary>
			/// Clears the fall-damage flag and the walk-speed penalty set during the slam, so an
			/// interruption before landing also restores them, and resets both gesture layers.
			/// </summary>
			public override void OnExit()
			{
				PlayAnimation("Gesture, Additive", "Empty");
				PlayAnimation("Gesture, Override", "Empty");
				base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
				this.characterMotor.walkSpeedPenaltyCoefficient = 1f;
				base.OnExit();
			}

			/// <summary>
			/// Reports Frozen as the minimum interrupt priority for this state.
			/// </summary>
			public override InterruptPriority GetMinimumInterruptPriority()
			{
				return InterruptPriority.Frozen;
			}

		}

		/// <summary>
		/// Short dash that moves the body along one fixed direction through root motion for 0.3 s,
		/// slowing as it goes.
		/// </summary>
		public class LunarGolemUtility : EntityStates.BaseState
		{

			public float duration = 0.3f;
			/// <summary>
			/// Dash direction, chosen once on entry and kept for the whole dash.
			/// </summary>
			private Vector3 slipVector = Vector3.zero;
			/// <summary>
			/// Multiplier on moveSpeedStat for the dash step.
			/// </summary>
			public float speedCoefficient = 6.5f;

			/// <summary>
			/// Marks the body as sprinting, takes the direction from movement input or, with no
			/// input, from the facing direction, and plays the dash effect and sound.
			/// </summary>
			public override void OnEnter()
			{
				base.OnEnter();
				base.characterBody.isSprinting = true;
				if(base.inputBank.moveVector == Vector3.zero)
                {
					slipVector = base.characterDirection.forward;
				}
				else
                {
					slipVector = base.inputBank.moveVector;
				}
				// Normalized so the size of the input does not change dash speed.
				slipVector = slipVector.normalized;
				
				EffectData effectData = new EffectData
				{
					rotation = Util.QuaternionSafeLookRotation(slipVector),
					origin = this.gameObject.GetComponent<CharacterBody>().corePosition
				};
				// Scales the Assets object itself to 0.3, affecting every later spawn of it.
				GameObject myEffect = Assets.lunarGolemDashEffect;
				myEffect.transform.localScale = Vector3.one * 0.3f;
				EffectManager.SpawnEffect(myEffect, effectData, false);
				base.PlayCrossfade("Body", "Run", 0.05f);
				Util.PlaySound(EntityStates.BrotherMonster.BaseSlideState.soundString, base.gameObject);
			}

			/// <summary>
			/// Each tick clears velocity and moves the body by a cosine-eased step. Because the
			/// divisor is duration × 1.3, the factor at the end is cos(0.3 / 0.39 × π/2) ≈ 0.35, so
			/// speed falls from full to roughly a third.
			/// </summary>
			public override void FixedUpdate()
			{
				base.FixedUpdate();
				characterMotor.velocity = Vector3.zero;
				characterMotor.rootMotion = slipVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime) * Mathf.Cos(base.fixedAge / (this.duration*1.3f) * (Mathf.PI/2));

				// Only the authority ends the dash, after 0.3 s.
				if (base.isAuthority && base.fixedAge >= this.duration)
				{
					this.outer.SetNextStateToMain();
				}
			}

			/// <summary>
			/// Sets velocity to the same eased expression the last tick used, so the body leaves
			/// the dash with that residual motion instead of stopping dead.
			/// </summary>
			public override void OnExit()
			{
				characterMotor.velocity = slipVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime) * Mathf.Cos(base.fixedAge / (this.duration*1.3f) * (Mathf.PI/2));
				base.OnExit();
            }

			/// <summary>
			/// Reports Frozen as the minimum interrupt priority for this state.
			/// </summary>
			public override InterruptPriority GetMinimumInterruptPriority()
			{
				return InterruptPriority.Frozen;
			}

		}

		/// <summary>
		/// Rises, hangs with anti-gravity, and fires four orb projectiles one after another from
		/// the four muzzles, in one of two randomly chosen orders.
		/// </summary>
		public class LunarGolemSpecial : EntityStates.BaseState
		{

			/// <summary>
			/// A fixed 1 s lead-in followed by a firing window of 2 / attackSpeedStat; duration is
			/// their sum.
			/// </summary>
			private float startDuration = 1f;
			private float fireDuration = 2f;
			private float duration;
			/// <summary>
			/// Projectile damage is damageStat × this value, which is 2 with the config value at 1.
			/// </summary>
			private float baseDamage = 2f * MainPlugin.configSpecialDamage.Value;
			private float camOffset = 10f;
			/// <summary>
			/// Per-muzzle fire offsets, measured from the end of startDuration.
			/// </summary>
			private float chargeDurationLT;
			private float chargeDurationRT;
			private float chargeDurationLB;
			private float chargeDurationRB;

			/// <summary>
			/// Each flag makes its muzzle fire only once and is also required for the exit.
			/// </summary>
			private bool hasFiredLT = false;
			private bool hasFiredRT = false;
			private bool hasFiredLB = false;
			private bool hasFiredRB = false;
			private GameObject myProjectile;
			private GameObject myExplosion;
			private GameObject chargeEffectLT;
			private GameObject chargeEffectRT;
			private GameObject chargeEffectLB;
			private GameObject chargeEffectRB;

			/// <summary>
			/// Computes the firing schedule, launches upward with anti-gravity, and spawns a charge
			/// effect per muzzle whose lifetime runs until that muzzle fires.
			/// </summary>
			public override void OnEnter()
			{
				base.OnEnter();

				// Only fireDuration is scaled, so startDuration stays 1 s at any attack speed.
				this.fireDuration = this.fireDuration / this.attackSpeedStat;
				this.duration = this.startDuration + this.fireDuration;
				//Poor man's random start orb
				if(UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
					// A coin flip chooses between two orders: LT, RT, LB, RB or RT, LT, RB, LB. At
					// attack speed 1 the offsets are 0, 0.66, 1.32 and 1.98 s, so shots leave at
					// about 1, 1.66, 2.32 and 2.98 s of a 3 s state.
					chargeDurationLT = this.fireDuration * 0.0f;
					chargeDurationRT = this.fireDuration * 0.33f;
					chargeDurationLB = this.fireDuration * 0.66f;
					chargeDurationRB = this.fireDuration * 0.99f;
				}
                else
                {
					chargeDurationLT = this.fireDuration * 0.33f;
					chargeDurationRT = this.fireDuration * 0.0f;
					chargeDurationLB = this.fireDuration * 0.99f;
					chargeDurationRB = this.fireDuration * 0.66f;
				}
				

				base.StartAimMode(4f, false);
				base.characterMotor.Motor.ForceUnground();
				// Upward launch speed of 80; FixedUpdate damps it by 10% each tick.
				base.characterMotor.velocity.y = 80f;
				// Adds one anti-gravity granter for the whole state and OnExit removes it, so the
				// pair must stay balanced. The parameters are read into a local, changed and
				// assigned back.
				CharacterGravityParameters characterGravityParameters = base.characterMotor.gravityParameters;
				characterGravityParameters.channeledAntiGravityGranterCount++;
				base.characterMotor.gravityParameters = characterGravityParameters;

				myProjectile = Assets.lunarGolemSpecialProjectile;
				myExplosion = Assets.lunarGolemSpecialExplosion;

				Util.PlaySound(base.sfxLocator.barkSound, base.gameObject);
				Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.spinUpSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
				ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
				Transform muzzleLT = childLocator.FindChild("MuzzleLT");
				Transform muzzleRT = childLocator.FindChild("MuzzleRT");
				Transform muzzleLB = childLocator.FindChild("MuzzleLB");
				Transform muzzleRB = childLocator.FindChild("MuzzleRB");
				// Each charge effect faces a random direction and is parented to its muzzle.
				this.chargeEffectLT = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LunarWisp.SeekingBomb.chargingEffectPrefab, muzzleLT.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
				this.chargeEffectRT = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LunarWisp.SeekingBomb.chargingEffectPrefab, muzzleRT.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
				this.chargeEffectLB = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LunarWisp.SeekingBomb.chargingEffectPrefab, muzzleLB.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
				this.chargeEffectRB = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LunarWisp.SeekingBomb.chargingEffectPrefab, muzzleRB.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere.normalized));
				this.chargeEffectLT.transform.parent = muzzleLT;
				this.chargeEffectRT.transform.parent = muzzleRT;
				this.chargeEffectLB.transform.parent = muzzleLB;
				this.chargeEffectRB.transform.parent = muzzleRB;
				// Effect lifetime is the lead-in plus that muzzle's offset, matching when the
				// muzzle fires.
				this.chargeEffectLT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.startDuration + this.chargeDurationLT;
				this.chargeEffectRT.GetComponent<ScaleParticleSystemDuration>().newDuration = this.startDuration + this.chargeDurationRT;
				this.chargeEffectLB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.startDuration + this.chargeDurationLB;
				this.chargeEffectRB.GetComponent<ScaleParticleSystemDuration>().newDuration = this.startDuration + this.chargeDurationRB;

				// The charge gesture length is the smallest of the four offsets, which belongs to
				// the muzzle that fires first.
				PlayCrossfade("Gesture, Additive", "ChargeTwinShot", "TwinShot.playbackRate", Math.Min(Math.Min(chargeDurationLT, chargeDurationRT), Math.Min(chargeDurationLB, chargeDurationRB)), 0.1f);
			}

			/// <summary>
			/// Damps vertical speed (80 × 0.9^10 ≈ 28 after ten ticks), then fires each muzzle
			/// whose time has passed. On the authority, the exit waits for both duration and all
			/// four flags.
			/// </summary>
			public override void FixedUpdate()
			{
				base.FixedUpdate();
				//calm things down
				base.characterMotor.velocity.y *= 0.9f;
				// Uses strict >, so a zero offset fires on the first tick after the 1 s lead-in.
				if (base.fixedAge > startDuration + chargeDurationLT && !hasFiredLT)
				{
					hasFiredLT = true;
					if(chargeEffectLT)
                    {
						EntityState.Destroy(this.chargeEffectLT);
					}
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.spinDownSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.fireBombSoundString, base.gameObject, 1.0f * this.attackSpeedStat);

					ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
					Transform muzzleLT = childLocator.FindChild("MuzzleLT");
					// Crit is rolled on every instance but used only by the authority's
					// projectile.
					bool crit = base.RollCrit();
					if (base.isAuthority)
					{
						// Spawned 4 units ahead of the muzzle along the aim direction and facing
						// it, with force 500 and no target.
						ProjectileManager.instance.FireProjectile(this.myProjectile, muzzleLT.position + (base.GetAimRay().direction * 4f), Quaternion.LookRotation(base.GetAimRay().direction),
							base.gameObject, damageStat*baseDamage, 500f, crit, DamageColorIndex.Default, null, -1f);
					}
					// The fire gesture is replayed for each shot.
					base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
				}
				// Second muzzle of the same schedule; the same steps follow for RT.
				if (base.fixedAge > startDuration + chargeDurationRT && !hasFiredRT)
				{
					hasFiredRT = true;
					if (chargeEffectRT)
                    {
						EntityState.Destroy(this.chargeEffectRT);
					}
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.spinDownSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.fireBombSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
					Transform muzzleRT = childLocator.FindChild("MuzzleRT");
					bool crit = base.RollCrit();
					if (base.isAuthority)
					{
						ProjectileManager.instance.FireProjectile(this.myProjectile, muzzleRT.position + (base.GetAimRay().direction * 4f), Quaternion.LookRotation(base.GetAimRay().direction),
							base.gameObject, damageStat * baseDamage, 500f, crit, DamageColorIndex.Default, null, -1f);
					}
					base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
				}
				// Lower-left muzzle, fired at its own offset.
				if (base.fixedAge > startDuration + chargeDurationLB && !hasFiredLB)
				{
					hasFiredLB = true;
					if (chargeEffectLB) 
                    {
						EntityState.Destroy(this.chargeEffectLB);
					}
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.spinDownSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.fireBombSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
					Transform muzzleLB = childLocator.FindChild("MuzzleLB");
					bool crit = base.RollCrit();
					if (base.isAuthority)
					{
						ProjectileManager.instance.FireProjectile(this.myProjectile, muzzleLB.position + (base.GetAimRay().direction * 4f), Quaternion.LookRotation(base.GetAimRay().direction),
							base.gameObject, damageStat * baseDamage, 500f, crit, DamageColorIndex.Default, null, -1f);
					}
					base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
				}
				// Lower-right muzzle, fired at its own offset.
				if (base.fixedAge > startDuration + chargeDurationRB && !hasFiredRB)
				{
					hasFiredRB = true;
					if (chargeEffectRB) 
					{
						EntityState.Destroy(this.chargeEffectRB);
                    }
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.spinDownSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					Util.PlayAttackSpeedSound(EntityStates.LunarWisp.SeekingBomb.fireBombSoundString, base.gameObject, 1.0f * this.attackSpeedStat);
					ChildLocator childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
					Transform muzzleRB = childLocator.FindChild("MuzzleRB");
					bool crit = base.RollCrit();
					if (base.isAuthority)
					{
						ProjectileManager.instance.FireProjectile(this.myProjectile, muzzleRB.position + (base.GetAimRay().direction * 4f), Quaternion.LookRotation(base.GetAimRay().direction),
							base.gameObject, damageStat * baseDamage, 500f, crit, DamageColorIndex.Default, null, -1f);
					}
					base.PlayAnimation("Gesture, Additive", "FireTwinShot", "TwinShot.playbackRate", duration);
				}

				// Also requires all four flags, so the state does not end before the last orb even
				// when tick timing lets fixedAge reach duration first.
				if (base.isAuthority && base.fixedAge >= this.duration && hasFiredLT && hasFiredRT && hasFiredLB && hasFiredRB)
				{
					this.outer.SetNextStateToMain();
				}
			}

			/// <summary>
			/// Removes the anti-gravity granter added in OnEnter and destroys any charge effect
			/// left over from an interruption, checking each effect on its own.
			/// </summary>
			public override void OnExit()
			{
				CharacterGravityParameters characterGravityParameters = base.characterMotor.gravityParameters;
				characterGravityParameters.channeledAntiGravityGranterCount--;
				base.characterMotor.gravityParameters = characterGravityParameters;
				if (this.chargeEffectLT)
				{
					EntityState.Destroy(this.chargeEffectLT);
				}
				if (this.chargeEffectRT)
				{
					EntityState.Destroy(this.chargeEffectRT);
				}
				if (this.chargeEffectLB)
				{
					EntityState.Destroy(this.chargeEffectLB);
				}
				if (this.chargeEffectRB)
				{
					EntityState.Destroy(this.chargeEffectRB);
				}
				base.OnExit();
			}

			/// <summary>
			/// Reports Frozen as the minimum interrupt priority for this state.
			/// </summary>
			public override InterruptPriority GetMinimumInterruptPriority()
			{
				return InterruptPriority.Frozen;
			}
		}

    }


}
