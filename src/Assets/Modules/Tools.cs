using System;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CalreTix.Modules {
    internal class Tools
    {
        //Clones the game's body prefab at that address, with skill families of its own
        internal static GameObject CreateBody(string name, string prefabPath)
        {
            GameObject body = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(prefabPath).WaitForCompletion(), name);

            //A clone shares the prefab's skill families, so each slot gets a fresh, empty one
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            GenericSkill[] skills = { skillLocator.primary, skillLocator.secondary, skillLocator.utility, skillLocator.special };
            for (int i = 0; i < skills.Length; i++)
            {
                if (!skills[i])
                {
                    skills[i] = body.AddComponent<GenericSkill>();
                }
                SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
                family.variants = new SkillFamily.Variant[0];
                ContentAddition.AddSkillFamily(family);
                skills[i]._skillFamily = family;
            }
            skillLocator.primary = skills[0];
            skillLocator.secondary = skills[1];
            skillLocator.utility = skills[2];
            skillLocator.special = skills[3];
            return body;
        }

        //Each character is a hex digit indexing the palette; the first one is the bottom-left pixel of a square picture
        internal static Sprite SpriteFromString(string pixels, Color[] palette)
        {
            int side = (int)Math.Sqrt(pixels.Length);
            Texture2D texture = new Texture2D(side, side);
            for (int i = 0; i < pixels.Length; i++)
            {
                texture.SetPixel(i % side, i / side, palette[Convert.ToInt32(pixels[i].ToString(), 16)]);
            }
            texture.Apply();
            return Sprite.Create(texture, new Rect(0, 0, side, side), new Vector2(0.5f, 0.5f));
        }

        //Registers the skill and puts it in the body's family for the slot, at that variant
        internal static void AddSkill(GameObject body, SkillDef skillDef, string slot, int variant)
        {
            ContentAddition.AddSkillDef(skillDef);
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            GenericSkill skill = slot == "primary" ? skillLocator.primary : slot == "secondary" ? skillLocator.secondary : slot == "utility" ? skillLocator.utility : skillLocator.special;
            SkillFamily family = skill.skillFamily;
            if (family.variants.Length <= variant)
            {
                Array.Resize(ref family.variants, variant + 1);
            }
            family.variants[variant] = new SkillFamily.Variant { skillDef = skillDef };
        }
    }
}
