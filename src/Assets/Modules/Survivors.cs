/*
 * Creates a scaled-down golem player body and registers it, its skills and its character select
 * entry through R2API's ContentAddition. Init first clones the enemy body and copies its model for
 * the display prefab. It then shrinks the live model and collision capsules, sets the camera and
 * stats, and builds a palette that Tools.SpriteFromString uses for the portrait and skill icons.
 * Each skill is built in the same order: register the entity state, fill a SkillDef that points at
 * it, then attach it with Tools.AddSkill. The SurvivorDef comes last, because it refers to both
 * the finished body and the display model.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace CalreTix.Modules {
    internal class Survivors
    {
       

        internal static void Init()
        {
            //Creates the clone of Lunar Golem's prefab, containing all the stuff of it
            GameObject LunarGolem = Tools.CreateBody("PlayerLunarGolem", "RoR2/Base/LunarGolem/LunarGolemBody.prefab");	

            //Creates the clone of Lunar Golem's model, used as the character select display
            GameObject UI_Model = PrefabAPI.InstantiateClone(LunarGolem.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "CalreTix/PlayerLunarGolemDisplay");
            // The display copy is taken before the body's model is shrunk to 0.65 below, so it
            // starts from the original size. This 0.75 scale is later replaced by 0.3 when the
            // SurvivorDef is filled.
            UI_Model.transform.localScale = Vector3.one * 0.75f;
            UI_Model.AddComponent<NetworkIdentity>();

            //Setting properties of the Instantiated model
            GameObject VisualModel = LunarGolem.GetComponent<ModelLocator>().modelBaseTransform.gameObject;
            // Shrinks the body's own model and moves it one unit along its local up axis.
            VisualModel.transform.localScale = Vector3.one * 0.65f;
            VisualModel.transform.Translate(new Vector3(0, 1, 0));
            // Raises the point that attacks aim from by 1.5 units in its local space.
            LunarGolem.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, 1.5f, 0));
            // This is an assignment, not an OR, so any flags on the cloned body are dropped and
            // only execute immunity and sprinting in any direction remain.
            LunarGolem.GetComponent<CharacterBody>().bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.SprintAnyDirection;

            //Change body properties to fit the size
            foreach(KinematicCharacterController.KinematicCharacterMotor kinem in LunarGolem.GetComponentsInChildren<KinematicCharacterController.KinematicCharacterMotor>()) 
            {
                // Each motor's capsule keeps 40% of its radius and height, with a -0.25 vertical
                // offset. A capsule of radius 2 and height 5 would become radius 0.8 and height 2.
                kinem.SetCapsuleDimensions(kinem.Capsule.radius * 0.4f, kinem.Capsule.height*0.4f, -0.25f);
            }
            // The camera sits 12 units behind and 2 below its pivot, and the pivot is raised by
            // 2.5.
            LunarGolem.GetComponent<CameraTargetParams>().cameraParams.data.idealLocalCameraPos = new Vector3(0f, -2f, -12f); 
            LunarGolem.GetComponent<CameraTargetParams>().cameraParams.data.pivotVerticalOffset = 2.5f;
            // Incoming damage can no longer put this body into hit-stun.
            LunarGolem.GetComponent<SetStateOnHurt>().canBeHitStunned = false;

            
            // Only health growth uses this: each level adds 30% of base health.
            const float percent = 0.3f;

            CharacterBody characterBody = LunarGolem.GetComponent<CharacterBody>();

            characterBody.baseDamage = 12f;
            // Per-level values are added once for each level above the first. Damage grows by 2.4
            // per level, so at level 5 it is 12 + 4 × 2.4 = 21.6.
            characterBody.levelDamage = characterBody.baseDamage * 0.2f;
            characterBody.baseCrit = 1f;
            characterBody.levelCrit = 0f;
            characterBody.baseMaxHealth = 200f;
            // Health grows by 60 per level: 200 at level 1 and 200 + 9 × 60 = 740 at level 10.
            characterBody.levelMaxHealth = characterBody.baseMaxHealth * percent;
            characterBody.baseMaxShield = 0f;
            characterBody.levelMaxShield = 0f;
            // Armor stays a flat 16, because levelArmor is 0.
            characterBody.baseArmor = 16f;
            characterBody.levelArmor = 0f; 
            characterBody.baseRegen = 1f;
            // Regen grows by 0.2 per level.
            characterBody.levelRegen = characterBody.baseRegen * 0.2f;
            characterBody.baseMoveSpeed = 9f;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 80f;
            characterBody.baseJumpCount = 1;
            characterBody.baseJumpPower = 15f;
            characterBody.baseAttackSpeed = 1f;
            // Sprinting multiplies the base speed of 9 to 13.05.
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.baseNameToken = "Lunar Golem Survivor";
            
            //Color pallette for the portrait icon
            Color[] codingPallette = new Color[16];
            codingPallette[0] = new Color(0f, 0f, 0f);
            codingPallette[1] = new Color(0.2f, 0.3f, 0.75f);
            codingPallette[2] = new Color(0.3f, 0.4f, 0.90f);
            codingPallette[3] = new Color(0f, 0.6f, 0.7f);
            codingPallette[4] = new Color(0.45f, 0.7f, 0.8f);
            codingPallette[5] = new Color(0.7f, 0.85f, 0.92f);
            codingPallette[6] = new Color(1f, 1f, 1f);
            codingPallette[7] = new Color(0.25f, 0.3f, 0.4f);
            codingPallette[8] = new Color(0.6f, 0.7f, 1f);
            codingPallette[9] = new Color(0.5f, 0.5f, 0.7f);
            codingPallette[10] = new Color(0.3f, 0.4f, 0.5f);
            codingPallette[11] = new Color(0.15f, 0.2f, 0.25f);
            codingPallette[15] = new Color(0f, 0f, 0f, 0f);
            
            // Only the texture of the returned sprite is kept, because portraitIcon takes a
            // texture.
            characterBody.portraitIcon = Tools.SpriteFromString("b088ffff8b08ffffffff8bbbbaabb88bbbb08fff8a08fffff8ff8bbb9999b8bbbbbb88f8aab88f8f8b88bba999998bbb9bb88b88bbbb0808bbb8ba699999baab99b8bb88bb908bb0babbba69999b09aa99889b8bb9b8b9ab9aabbba999bb099a988aa88b998ba99b99aabbaaa8abb09a8f89b8f869866996b69abbba088ab8a8fff88fff8688a9999b6ab8b08ff88f8ffffffffff8ff888888898f88ffffffffffffffffffff8babbbb8ffffff888fffffffff8888fff899ab88fffff800088fff8888000088ff8888008ff8800bb008f800000bbb008ff00000088bbbbbb0088a9abbbbbb0bbbbbbbb000b999abb0b88949bbbbb0baaaaaabb0b095499bbbb88969bba99ba9999abb00b0a6499bb0b88a99a8999b999999bb0bbb9aa99bbbb8f8888889ab999aa9bb09bb0999a9bbb8f888bbbbbb999995bb09bbb8889abb08899abbbbbb99999abb059bb88bbbbb088949bbba98a99999bb069b88bbbbbb8f8969ba9888aaa999bb08988bbbbbbb8f8a99a88ff89999999b9888bbbbbbbb8ff8888fffff855556688f8b9999bbbb8ffffffffffff886688fff899999bbb98ffffffffffffff88fffff8964a9bb98ffffffffffffffffffffff8954a9b98ffffffffffffffffffffffff89a9998ffffffffffffffffffffffffff88888fffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffffff", codingPallette).texture;

            // The body is registered only after its stats and portrait are set.
            ContentAddition.AddBody(LunarGolem);

            
            //Skills

            //Primary: fire a barrage of energy balls
            ContentAddition.AddEntityState<Skills.LunarChargePrimary>(out _);

            //Create skilldef for primary on ground
            SkillDef mySkillDefPG = ScriptableObject.CreateInstance<SkillDef>();
            // The state type was registered just above so that this serialized reference resolves.
            // The out flag that reports whether it was added is discarded.
            mySkillDefPG.activationState = new SerializableEntityStateType(typeof(Skills.LunarChargePrimary));
            // Every skill here runs on the same Weapon state machine, so only one of them can be
            // active at a time.
            mySkillDefPG.activationStateMachineName = "Weapon";
            mySkillDefPG.baseMaxStock = 1;
            mySkillDefPG.baseRechargeInterval = 1f;
            mySkillDefPG.beginSkillCooldownOnSkillEnd = true;
            mySkillDefPG.canceledFromSprinting = false;
            mySkillDefPG.cancelSprintingOnActivation = false;
            mySkillDefPG.dontAllowPastMaxStocks = false;
            mySkillDefPG.forceSprintDuringState = false;
            // Each skill here starts with full stock when it is assigned.
            mySkillDefPG.fullRestockOnAssign = true;
            mySkillDefPG.interruptPriority = InterruptPriority.Skill;
            mySkillDefPG.isCombatSkill = true;
            mySkillDefPG.mustKeyPress = false;
            mySkillDefPG.rechargeStock = mySkillDefPG.baseMaxStock;
            mySkillDefPG.requiredStock = 1;
            // One stock is required but none is spent, so the stock never drops and the one-second
            // recharge never gates firing. Because mustKeyPress is off, holding the key keeps
            // re-entering the state.
            mySkillDefPG.stockToConsume = 0;
            // The description, like the other tokens here, is literal text rather than a token
            // key.
            mySkillDefPG.skillDescriptionToken = "Charged: Fire swaying soul rockets for <style=cIsDamage>4x250% damage</style> and have <style=cIsUtility>high knockback</style>.\r\n" +
                                             "Uncharged: Fire a barrage of 12 tracking shards that deal <style=cIsDamage>12x50% damage</style>.";
            mySkillDefPG.skillName = "LUNAR_CHARGE_PRIMARY";
            mySkillDefPG.skillNameToken = "Lunar Artillery (Charge)";
            mySkillDefPG.icon = Tools.SpriteFromString("7711177777777777217131711144477715271311444444771257713313345547177777111135654711177777771555774172777177777777417721772777777741171527721777774417725771527777444177177725777755541772777777776665417721777777666651771527717766665177725777276666517777777772", codingPallette);

            //Add skill
            Tools.AddSkill(LunarGolem, mySkillDefPG, "primary", 0);


            //Create the mobile primary variant
            ContentAddition.AddEntityState<Skills.LunarSprintPrimary>(out _);

            //Create skilldef for primary on move
            SkillDef mySkillDefSP = ScriptableObject.CreateInstance<SkillDef>();
            // The mobile variant differs from the charged one only in its state, names and
            // description; even the icon string is identical. It is added to the same primary slot
            // name with index 1.
            mySkillDefSP.activationState = new SerializableEntityStateType(typeof(Skills.LunarSprintPrimary));
            mySkillDefSP.activationStateMachineName = "Weapon";
            mySkillDefSP.baseMaxStock = 1;
            mySkillDefSP.baseRechargeInterval = 1f;
            mySkillDefSP.beginSkillCooldownOnSkillEnd = true;
            mySkillDefSP.canceledFromSprinting = false;
            mySkillDefSP.cancelSprintingOnActivation = false;
            mySkillDefSP.dontAllowPastMaxStocks = false;
            mySkillDefSP.forceSprintDuringState = false;
            mySkillDefSP.fullRestockOnAssign = true;
            mySkillDefSP.interruptPriority = InterruptPriority.Skill;
            mySkillDefSP.isCombatSkill = true;
            mySkillDefSP.mustKeyPress = false;
            mySkillDefSP.rechargeStock = mySkillDefSP.baseMaxStock;
            mySkillDefSP.requiredStock = 1;
            mySkillDefSP.stockToConsume = 0;
            mySkillDefSP.skillDescriptionToken = "Default: Fire swaying soul rockets for <style=cIsDamage>4x250% damage</style> and have <style=cIsUtility>high knockback</style>.\r\n" +
                                             "Sprinting: Fire a barrage of 12 tracking shards that deal <style=cIsDamage>12x50% damage</style>.";
            mySkillDefSP.skillName = "LUNAR_SPRINT_PRIMARY";
            mySkillDefSP.skillNameToken = "Lunar Artillery (Mobile)";
            mySkillDefSP.icon = Tools.SpriteFromString("7711177777777777217131711144477715271311444444771257713313345547177777111135654711177777771555774172777177777777417721772777777741171527721777774417725771527777444177177725777755541772777777776665417721777777666651771527717766665177725777276666517777777772", codingPallette);

            //Add skill
            Tools.AddSkill(LunarGolem, mySkillDefSP, "primary", 1);


            //Secondary: slam on the ground for AoE damage
            ContentAddition.AddEntityState<Skills.LunarGolemSecondary>(out _);

            //Create skilldef
            SkillDef mySkillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            mySkillDef2.activationState = new SerializableEntityStateType(typeof(Skills.LunarGolemSecondary));
            mySkillDef2.activationStateMachineName = "Weapon";
            mySkillDef2.baseMaxStock = 1;
            // Eight-second cooldown, counted from when the state ends, with one stock spent per
            // use.
            mySkillDef2.baseRechargeInterval = 8f;
            mySkillDef2.beginSkillCooldownOnSkillEnd = true;
            mySkillDef2.canceledFromSprinting = false;
            mySkillDef2.cancelSprintingOnActivation = false;
            mySkillDef2.dontAllowPastMaxStocks = false;
            mySkillDef2.forceSprintDuringState = false;
            mySkillDef2.fullRestockOnAssign = true;
            mySkillDef2.interruptPriority = InterruptPriority.PrioritySkill;
            mySkillDef2.isCombatSkill = true;
            mySkillDef2.mustKeyPress = false;
            mySkillDef2.rechargeStock = 1;
            mySkillDef2.requiredStock = 1;
            mySkillDef2.stockToConsume = 1;
            mySkillDef2.skillDescriptionToken = "Leap into the air, and upon landing, crush any vermin beneath you for <style=cIsDamage>1200% damage</style>. <style=cIsUtility>Stuns</style> those who are hit by the impact.";
            mySkillDef2.skillName = "LUNAR_GOLEM_SECONDARY";
            mySkillDef2.skillNameToken = "Crush";
            mySkillDef2.icon = Tools.SpriteFromString("0072700070007270072320007000727066642070756072276666557056667366666555702567236666655070270726666665502727072666665257373277366666225767327736666656223732274665656663424227466555666642432766656556666343276665665566666422665566655666662666556644556666266655", codingPallette);

            //Add skill
            Tools.AddSkill(LunarGolem, mySkillDef2, "secondary", 0);


            //Utility: dash in any direction with high speed
            ContentAddition.AddEntityState<Skills.LunarGolemUtility>(out _);

            //Create skilldef
            SkillDef mySkillDef3 = ScriptableObject.CreateInstance<SkillDef>();
            mySkillDef3.activationState = new SerializableEntityStateType(typeof(Skills.LunarGolemUtility));
            mySkillDef3.activationStateMachineName = "Weapon";
            // Two charges, and each 2.5-second recharge restores one, so from empty both return
            // after about five seconds.
            mySkillDef3.baseMaxStock = 2;
            mySkillDef3.baseRechargeInterval = 2.5f;
            mySkillDef3.beginSkillCooldownOnSkillEnd = true;
            mySkillDef3.canceledFromSprinting = false;
            mySkillDef3.cancelSprintingOnActivation = false;
            mySkillDef3.dontAllowPastMaxStocks = false;
            // Sprint is forced during the dash. mustKeyPress means holding the key does not chain
            // further dashes.
            mySkillDef3.forceSprintDuringState = true;
            mySkillDef3.fullRestockOnAssign = true;
            mySkillDef3.interruptPriority = InterruptPriority.PrioritySkill;
            mySkillDef3.isCombatSkill = false;
            mySkillDef3.mustKeyPress = true;
            mySkillDef3.rechargeStock = 1;
            mySkillDef3.requiredStock = 1;
            mySkillDef3.stockToConsume = 1;
            mySkillDef3.skillDescriptionToken = "Take advantage of chimera's lightweight frame and <style=cIsUtility>dash</style> in <style=cIsUtility>any direction</style>.";
            mySkillDef3.skillName = "LUNAR_GOLEM_UTILITY";
            mySkillDef3.skillNameToken = "Speed";
            mySkillDef3.icon = Tools.SpriteFromString("7777777777777777777755666277777777755772566777777755577772562777757527777725627727775577777755277777652725777557777577775657725277277775655777557777725675277725777725772257777577725772577527257725772577525555725777777777255777775777777775777775777777775777", codingPallette);

            //Add skill
            Tools.AddSkill(LunarGolem, mySkillDef3, "utility", 0);


            //Special: fire energy orbs that leave pillars of light on impact
            ContentAddition.AddEntityState<Skills.LunarGolemSpecial>(out _);

            //Create skilldef
            SkillDef mySkillDef4 = ScriptableObject.CreateInstance<SkillDef>();
            mySkillDef4.activationState = new SerializableEntityStateType(typeof(Skills.LunarGolemSpecial));
            mySkillDef4.activationStateMachineName = "Weapon";
            mySkillDef4.baseMaxStock = 1;
            // One charge on an 18-second recharge, also counted from the end of the state.
            mySkillDef4.baseRechargeInterval = 18f;
            mySkillDef4.beginSkillCooldownOnSkillEnd = true;
            mySkillDef4.canceledFromSprinting = false;
            mySkillDef4.cancelSprintingOnActivation = true;
            mySkillDef4.dontAllowPastMaxStocks = false;
            mySkillDef4.forceSprintDuringState = true;
            mySkillDef4.fullRestockOnAssign = true;
            mySkillDef4.interruptPriority = InterruptPriority.PrioritySkill;
            mySkillDef4.isCombatSkill = true;
            mySkillDef4.mustKeyPress = false;
            mySkillDef4.rechargeStock = mySkillDef4.baseMaxStock;
            mySkillDef4.requiredStock = 1;
            mySkillDef4.stockToConsume = 1;
            mySkillDef4.skillDescriptionToken = "Hover in the air while charging 4 energy orbs that deal <style=cIsDamage>4x200% damage</style>. Creates a pillar of light upon impact that <style=cIsUtility>weakens</style> and <style=cIsUtility>slows</style>, each pillar dealing <style=cIsDamage>3x50% damage per second</style>.";
            mySkillDef4.skillName = "LUNAR_GOLEM_SPECIAL";
            mySkillDef4.skillNameToken = "Violent Creation";
            mySkillDef4.icon = Tools.SpriteFromString("1112232262210000011123522656107700052245246513770050122644644137006031364556543710065334555555471077773465566551417775745566665163177754556666514443777745566517655437733455537756554777713317775665517777777777666653777777777766665377777777775665317777777777", codingPallette);

            //Add skill
            Tools.AddSkill(LunarGolem, mySkillDef4, "special", 0);

            //Assign survivor
            SurvivorDef LunarSurvivorDef = ScriptableObject.CreateInstance<SurvivorDef>();                      
            // Ties the finished body to the display clone made at the start of Init.
            LunarSurvivorDef.bodyPrefab = LunarGolem;
            LunarSurvivorDef.descriptionToken = "Lunar Chimera (Golem Form) is a loyal stone crab. <style=cSub>\r\n\r\n < ! > Tips go here." + Environment.NewLine;
            LunarSurvivorDef.displayPrefab = UI_Model;
            // displayPrefab is the same object as UI_Model, so this overrides the earlier 0.75 and
            // the display ends at 0.3.
            LunarSurvivorDef.displayPrefab.transform.localScale = Vector3.one * 0.3f;
            LunarSurvivorDef.primaryColor = new Color(0.55f, 0.7f, 0.8f);
            // Orders this entry in the character select list relative to other survivors' sort
            // values.
            LunarSurvivorDef.desiredSortPosition = 44.44f;
            LunarSurvivorDef.displayNameToken = "Lunar Chimera (Golem Form)";
            ContentAddition.AddSurvivorDef(LunarSurvivorDef);
        }
    }
}
