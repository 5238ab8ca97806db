/// <summary>
/// CombatData
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// ScriptableObject asset holding the combat tuning lists. It answers lookups by id and builds
    /// computer AIs with their tuning attached.
    /// </summary>
    [Serializable]
    public class CombatData : ScriptableObject
    {
        /// <summary>
        /// These are ids of ExtraMoveInfo entries whose Camera holds the outer camera settings.
        /// </summary>
        const string StandingCamera = "cStanding";
        const string GroundCamera = "cGround";

        #region variables

        /// <summary>
        /// All five lists are null in code and are filled from the serialized asset.
        /// </summary>
        [SerializeField]
        private List<AiWeight> m_AiWeights = null;

        [SerializeField]
        private List<DeckTitle> m_DeckTitles = null;

        [SerializeField]
        private List<MatchInfo> m_MatchInfos = null;

        [SerializeField]
        private List<ExtraMoveInfo> m_ExtraInfo = null;

        [SerializeField]
        private List<AiInfo> m_AiInfos = null;

        #endregion

        #region accessor

        public List<MatchInfo> Info
        {
            get { return m_MatchInfos.Clone(); }
        }

        #endregion

        #region GetData

        public DeckTitle GetDeckTitle(string id)
        {
            return m_DeckTitles.FindById(id);
        }

        public DeckTitle GetMatchingDeckTitle(Deck deck)
        {
            // List.Find returns the first deck title whose Matches accepts the deck, or null if
            // none does.
            return m_DeckTitles.Find(d => d.Matches(deck));
        }

        public AiWeight GetWeights(string id)
        {
            // The ?? operator falls back to a random entry only when the id lookup returns null,
            // so an unknown id still yields some weight set.
            return m_AiWeights.FindById(id) ?? m_AiWeights.GetRandom();
        }

        private ExtraMoveInfo GetInfo(string id)
        {
            return m_ExtraInfo.FindById(id);
        }

        public CameraInfo GetStandingOuter()
        {
            return GetInfo(StandingCamera).Camera;
        }

        public CameraInfo GetGroundOuter()
        {
            return GetInfo(GroundCamera).Camera;
        }

        public ParticleInfo GetParticleInfo(string id)
        {
            ExtraMoveInfo info = GetInfo(id);
            // A missing id gives null here instead of dereferencing the entry.
            return info != null ? info.Particle : null;
        }

        public MatchInfo GetTutorialInfo()
        {
            // The CreateFighter tutorial stage always uses the fixed match info "mi1001". Every
            // other stage uses the info of the current sparring session.
            switch (PrefabSingleton<TutorialManager>.Instance.GetStage())
            {
                case TutorialStage.CreateFighter:
                    return m_MatchInfos.FindById("mi1001");

                default:
                    return Singleton<TrainingInfo>.Instance.GetSessionAs<SparringSession>().Info;
            }
        }
        #endregion

        public ComputerAi CreateComputerAi(AiType type, Fighter fighter, string style = "ais3")
        {
            // This base instance is kept only when the type matches none of the cases below.
            ComputerAi ai = new ComputerAi();

            // create the right one
            switch (type)
            {
                case AiType.Easiest:
                    ai = new EasiestAi();
                    break;

                case AiType.Medium:
                    ai = new MediumAi();
                    break;

                case AiType.Hardest:
                    ai = new HardestAi();
                    break;

                // do this for now, ai can yet be randomised
                case AiType.Rand:
                    ai = new HardestAi();
                    break;

                case AiType.Fixed:
                    ai = new FixedAi();
                    break;

                case AiType.EasyThoughtful:
                    ai = new EasyThoughtfulAi();
                    break;

                case AiType.MediumThoughtful:
                    ai = new MediumThoughtfulAI();
                    break;

                case AiType.HardThoughtful:
                    ai = new HardThoughtfulAI();
                    break;
                    
                case AiType.Calculating:
                    ai = new CalculatingAi();
                    break;
            }

            // pre bind just for now
            ai.Initialise(fighter);

            // The AI gets the tuning of its type; Rand builds the hardest AI and takes its tuning.
            AiType tuning = type == AiType.Rand ? AiType.Hardest : type;
            // Find returns the first AiInfo with that type, or null when none exists.
            ai.SetAiInfo(m_AiInfos.Find(i => i.Type == tuning));

            // Only AIs that are ThoughtfulAi get style data, and style defaults to "ais3".
            var thoughtful = ai as ThoughtfulAi;
            if (thoughtful != null)
            {
                thoughtful.GetData(style);
            }

            return ai;
        }
    }
}
