/*
 * Singleton holding the current training context: the selected discipline and rank, the running
 * session and the minigame score. SetSession records which kind of session is running, and the
 * objective and star queries branch on that kind. Minigame results are read from the stored score
 * and sparring results from CombatInfo's match stamp. Clear resets the session part, and also the
 * discipline part when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingInfo : Singleton<TrainingInfo>
    {
        public bool InTraining { get { return Session != null; } }
        public TrainingDiscipline Discipline { get; private set; }
        public TrainingSession Session { get; private set; }
        public TrainingRank Rank { get; private set; }
        /// <summary>
        /// Anything other than sparring counts as won.
        /// </summary>
        public bool JustWon { get { return IsSparring ? Singleton<CombatInfo>.Instance.JustWon : true; } }

        public bool IsSparring { get; private set; }
        public bool IsMinigame { get; private set; }

        public int MinigameCurrentScore { get; set; }

        public void SetDiscipline(TrainingDiscipline discipline)
        {
            var belt = GameState.Fighter.Training.GetBelt(discipline.Type);

            // The rank follows the fighter's current belt in that discipline, clamped by GetRank
            // to the ranks that exist.
            Rank = discipline.GetRank(belt);
            Discipline = discipline;
        }

        public void SetDailyDiscipline(TrainingDiscipline discipline)
        {
            // Rank is left as it was.
            Discipline = discipline;
        }

        public void SetBelt(TrainingRank rank)
        {
            Rank = rank;
        }

        public void SetSession(TrainingSession session)
        {
            Session = session;
            // The flags come from the session's runtime type. session must not be null, since its
            // Id is read afterwards.
            IsSparring = Session is SparringSession;
            IsMinigame = Session is MinigameSession;

            Debugger.SetLastSession(session.Id);
        }

        public List<TrainingObjective> GetCompletedObjectives(bool final)
        {
            if (IsMinigame)
                return Session.Objectives.FindAll(o => o.Update(MinigameCurrentScore).Success);

            // Sparring objectives are counted when final is false or when the player just won; a
            // lost final gives an empty list.
            if (IsSparring && (Singleton<CombatInfo>.Instance.JustWon || !final))
                return Session.Objectives.FindAll(o => o.Update(Singleton<CombatInfo>.Instance.Match.Stamp).Success);

            return new List<TrainingObjective>();
        }

        public T GetSessionAs<T>() where T : TrainingSession
        {
            return Session as T;
        }

        public void Clear(bool andDiscipline = false)
        {
            if (andDiscipline)
            {
                Discipline = null;
                Rank = null;
            }

            Session = null;
            IsMinigame = false;
            IsSparring = false;
            MinigameCurrentScore = 0;
        }

        public int GetStarsAwarded(bool final)
        {
            if (IsMinigame)
            {
                return Session.GetStarsAwarded((object)MinigameCurrentScore);
            }
            else if (IsSparring)
            {
                if (Singleton<CombatInfo>.Instance.JustWon || !final)
                {
                    // A gatekeeper win always awards 3 stars, whatever its objectives.
                    if (Session.IsGatekeeper)
                    {
                        return 3;
                    }

                    return Session.GetStarsAwarded(Singleton<CombatInfo>.Instance.Match.Stamp);
                }
            }
            return 0;
        }

        public bool BeatenGatekeeperByKoOrSub()
        {
            if (Session.IsGatekeeper)
            {
                var stamp = Singleton<CombatInfo>.Instance.Match.Stamp;
                RoundStamp round = stamp.CurrentRound;

                if (round != null)
                {
                    // Only the current turn of the current round is checked, and only for
                    // KOSuccess in opponent effects; without a current round the result is false.
                    return round.CurrentTurn.Results.Exists(r => r.OpponentEffects.KOSuccess);
                }

            }
            return false;
        }
    }
}
