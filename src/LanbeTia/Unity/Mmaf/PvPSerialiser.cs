/*
 * Converts PvP combat data to and from JsonObject payloads: body-part IBR flags, each turn's hand
 * of skills and feints, and the chosen skills with their random rolls. Hands travel as id and
 * level and come back as clones of the stored skill data. Chosen skills are passed to CombatHud,
 * which returns the Skill for each id.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using System.Collections.Generic;
    using Json;
    using UnityEngine;

    public static class PvPSerialiser
    {
        /// <summary>
        /// Writes one boolean per listed body part, keyed by the part's lowercased enum name.
        /// </summary>
        public static JsonObject SerialiseIBR(Fighter fighter)
        {
            Dictionary<string,JsonObject> json = new Dictionary<string, JsonObject>();

            List<BodyPart> bodyParts = ResultEffects.Weaknesses;
            for (int i = 0; i < bodyParts.Count; i++)
            {
                bool ibr = fighter.ActiveEffects.GetWeakness(bodyParts[i]);

                json.Add(bodyParts[i].ToString().ToLower(), ibr.ToJson());
            }

            return json.ToJson();
        }
        /// <summary>
        /// Reads the same keys from json["data"], one level below the top, and writes them into the
        /// given effects, which are changed in place and returned.
        /// </summary>
        public static ResultEffects DeserialiseIBR(ResultEffects effects, JsonObject json)
        {
            List<BodyPart> bodyParts = ResultEffects.Weaknesses;
            for (int i = 0; i < bodyParts.Count; i++)
            {
                string key = bodyParts[i].ToString().ToLower();
                bool weak = json["data"][key].Boolean;

                effects.SetWeakness(bodyParts[i], weak);
            }
            return effects;
        }
        //------------------------------------------------------------------------------------------------------
        public static JsonObject SerialiseInitLists(List<Skill> skills, List<Skill> feints)
        {
            Dictionary<string,JsonObject> json = new Dictionary<string, JsonObject>();

            json.Add("skills",SerialiseInitSkills(skills));
            json.Add("feints",SerialiseInitSkills(feints));

            return json.ToJson();
        }
        public static JsonObject SerialiseInitSkills(List<Skill> skills)
        {
            List<JsonObject> json = new List<JsonObject>();
            for (int i = 0; i < skills.Count; i++)
            {
                json.Add(SerialiseInitSkill(skills[i]));
            }
            return json.ToJson();
        }
        public static JsonObject SerialiseInitSkill(Skill skill)
        {
            Dictionary<string,JsonObject> json = new Dictionary<string, JsonObject>();
            json.Add("id",skill.Move.Id.ToJson());
            json.Add("level",skill.Level.ToJson());
            return json.ToJson();
        }
        //------------------------------------------------------------------------------------------------------
        public static List<Skill> DeserialiseInitSkills(JsonObject json)
        {
            List<Skill> list = new List<Skill>();
            for (int i = 0; i < json.Count; i++)
            {
                string id   = json[i]["id"].String;
                int level   = json[i]["level"].Int;
                Skill skill = Singleton<Data>.Instance.Skills.GetSkill(id);
                Skill clone = Skill.Clone(skill);
                clone.SetLevel(level);
                list.Add(clone);
            }
            return list;
        }
        //------------------------------------------------------------------------------------------------------
        public static JsonObject SerialiseChosenSkills(List<Skill> skills)
        {
            List<JsonObject> jsonSkills = new List<JsonObject>();
            for (int i = 0; i < skills.Count; i++)
            {
                jsonSkills.Add(SerialiseChosenSkill(skills[i]));
            }
            Dictionary<string,JsonObject> json = new Dictionary<string, JsonObject>();
            json.Add("skills",jsonSkills.ToJson());
            json.Add("my-health", Singleton<CombatInfo>.Instance.Match.Player.Health.ToJson());
            json.Add("opp-health", Singleton<CombatInfo>.Instance.Match.Opponent.Health.ToJson());
            return json.ToJson();
        }
        public static JsonObject SerialiseChosenSkill(Skill skill)
        {
            // Skills without a Critical, Combo or Evade secondary send has-rand false and an empty
            // rand-value list; the others send EffectActive and EffectCount as they stand.
            List<int> list   = new List<int>();
            bool has    = false;
            if (skill.HasSecondary(
                SecondaryType.Critical,
                SecondaryType.Combo,
                SecondaryType.Evade))
            {
                has  = skill.EffectActive;
                list = skill.EffectCount;
            }

            Dictionary<string, JsonObject> json = new Dictionary<string,JsonObject>();
            // Chosen entries use skill.Id, while hand entries use skill.Move.Id.
            json.Add("id", skill.Id.ToJson());
            json.Add("has-rand", has.ToJson());
            json.Add("rand-value",list.ToJson());
            return json.ToJson();
        }
        //------------------------------------------------------------------------------------------------------
        public static List<Skill> DeserialiseChosenSkills(JsonObject json, CombatHud hud, bool isLeft = false)
        {
            json = json["skills"];
            List<Skill> ret = new List<Skill>();
            for (int i = 0; i < json.Count; i++)
            {
                JsonObject top = json[i];
                string id       = top["id"].String;
                List<int> vals  = top["rand-value"].ToListInt();
                bool has        = top["has-rand"].Boolean;
                // isLeft defaults to false, which routes entries to the HUD's right side.
                if (isLeft == false)
                {
                    ret.Add(hud.UpdateRightSkills(id, has,vals));
                }
                else
                {
                    ret.Add(hud.UpdateLeftSkills(id, has, vals));
                }
            }
            // Entries for which the HUD returns null are dropped, so the result can be shorter
            // than the payload.
            ret.RemoveAll(s => s == null);
            return ret;
        }
    }
}
