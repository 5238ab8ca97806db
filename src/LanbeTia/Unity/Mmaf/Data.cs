/*
 * Data is a singleton that copies the thirteen serialized data sets out of a DataHolder and then
 * resolves the id references between them in five linking stages. Each stage turns one data set
 * into a lookup and hands it to the sets that hold ids pointing into it. The stages run in a fixed
 * order, and every stage is followed by a yield of StartHud.GetLoadDelay(). Skills reach fighters
 * first, then teams and stock, then grouped overrides and fighter infos, then match info. Rewards
 * come last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf {
	public class Data : Singleton<Data>
	{
        public AchievementData Achievements { get; private set; }
        public AudioData Audio { get; private set; }
        public CombatData Combat { get; private set; }
        public FighterData Fighter { get; private set; }
        public QuestData Quests { get; private set; }
        public RewardData Rewards { get; private set; }
        public SkillData Skills { get; private set; }
        public SponsorData Sponsors { get; private set; }
        public StockData Stock { get; private set; }
        public StoryData Story { get; private set; }
        public TeamData Teams { get; private set; }
        public TrainingData Training { get; private set; }
        public TutorialData Tutorial { get; private set; }

		/// <summary>
		/// This is an iterator, so nothing runs until the enumerator is first advanced,
		/// InitialiseData included. Until then every data property stays null.
		/// </summary>
		public IEnumerator Initialise(DataHolder holder)
		{	
			InitialiseData (holder);

            yield return StartHud.GetLoadDelay();
            LinkData0();        
            yield return StartHud.GetLoadDelay();
            LinkData1();
            yield return StartHud.GetLoadDelay();
            LinkData2();
            yield return StartHud.GetLoadDelay();
            LinkData3();
            yield return StartHud.GetLoadDelay();
            LinkData4();
            yield return StartHud.GetLoadDelay();
        }

		private void InitialiseData(DataHolder holder)
		{
            Achievements = holder.Achievements;
            Audio = holder.Audio;
            Combat = holder.Combat;
            Fighter = holder.Fighter;
            Quests = holder.Quests;
            Rewards = holder.Reward;
            Skills = holder.Skills;
            Sponsors = holder.Sponsors;
            Stock = holder.Stock;
            Story = holder.Story;
            Teams = holder.Team;
            Training = holder.Training;
            Tutorial = holder.Tutorial;
		}

		private void LinkData0()
		{
            // The dictionary is built once and shared by every FighterInfo. Each one indexes it by
            // deck skill id and clones the entry it finds.
            var skill = Skills.AllSkills.ConvertToDict();

            Fighter.LinkSkills(skill);
        }

		private void LinkData1()
		{
			var teams = Teams.AllTeams.ConvertToDict ();            
            
            Fighter.LinkTeam (teams);
            // Fighter.LinkStock resolves bodies, heads, skins, equipment and preset nicknames
            // through the stock data.
            Fighter.LinkStock(Stock);
        }

		private void LinkData2()
		{
			// This groups team overrides by SessionId and keeps list order within each group. For
			// example, overrides with ids A, A, B give A mapped to two entries and B mapped to
			// one.
			var overrides = new Dictionary<string, List<SessionOverride>>();

			Teams.Overrides.ForEach(o => 
			{
				if(!overrides.ContainsKey(o.SessionId))
				{
					overrides.Add(o.SessionId, new List<SessionOverride>());
				}

				overrides[o.SessionId].Add(o);
			});

			// One dictionary of fighter infos is shared by training, story and team coaches.
			var infos = Fighter.Info.ConvertToDict ();

			Training.LinkOverrides (overrides);
			Training.LinkCoaches (infos);
			Story.LinkFighters (infos);
			Teams.LinkCoaches (infos);
        }

        private void LinkData3()
        {
            var matchInfo = Combat.Info.ConvertToDict();

            Training.LinkMatchInfo(matchInfo);
            Story.LinkMatchData(matchInfo);
        }

        private void LinkData4()
        {
            // Six data sets link against the same reward lookup.
            var rewards = Rewards.GetRewards();

            Training.LinkRewards(rewards);
            Fighter.LinkRewards(rewards);
            Sponsors.LinkRewards(rewards);
            Quests.LinkRewards(rewards);
            Story.LinkRewards (rewards);
            Stock.LinkRewards(rewards);
        }
    }
}
