/*
 * Picks and plays commentary lines. GetCommentary collects the entries of a type whose conditions
 * match the given object. CheckInfo picks a commentator and a random entry whose Id has not been
 * used since the last Clear, and records that Id. GetClip then loads the line from the
 * commentator's bundle and plays it through Audio.Commentary on the "Main" group. m_Used and
 * m_CurrentCommentator carry over between calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using LanbeTia.Unity.Mmaf;

public class CommentaryManager : PrefabSingleton<CommentaryManager>
{
	[SerializeField] AudioMixer m_Mixer;
	AudioMixerGroup m_Group;
    Commentator m_CurrentCommentator;

	/// <summary>
	/// Ids chosen since the last Clear; CheckInfo leaves these out so a line does not repeat.
	/// </summary>
	List<string> m_Used;

	const string GroupName = "Main";

	void Awake()
	{
		if (m_Mixer != null)
		{
			AudioMixerGroup group = m_Mixer.FindMatchingGroups(GroupName)[0];
			
			if (group != null)
			{
				m_Group = group;
			}
			else
			{
				Debug.LogError("Group was NULL in CommentaryMan");
			}
		}
		else
		{
			Debug.LogError("Mixer was NULL in CommentaryMan");
		}

        // Clear runs in Awake so m_Used exists before the first CheckInfo.
        Clear();

        m_CurrentCommentator = Commentator.None;
	}

	public void CleanUp()
	{
		Audio.Instance.DeleteAllSounds(Audio.Type.Commentary);
	}

	void GetClip(string path)
	{
		if (Audio.Instance.GetVolume(Audio.Type.Commentary) != Audio.MinVolume)
		{
			string commentator = m_CurrentCommentator.ToString().ToLower();
			string bundle = "audio/commentary/" + commentator + "/" + path;
			Assets.LoadAsset<AudioClip>(this, bundle, bundle + ".wav", arg =>
				{
					if (arg != null)
					{
						Play(arg);
					}
					else
					{
						Debug.LogError("FAILED : " + bundle + ".wav");
					}
				});
		}
	}

	void Play(AudioClip clip)
	{
		Audio.Instance.Commentary(clip, m_Group);
	}

	public void Clear()
	{
		m_Used = new List<string>();
	}

    void ChooseCommentator(bool combat)
    {
        // In combat it draws random commentators other than None until one differs from the
        // current one, so this needs at least two values besides None. Outside combat the
        // commentator is fixed.
        if (combat)
        {
            var com = Utilities.GetValues<Commentator>();

            com.Remove(Commentator.None);

            var randomCommentator = com.GetRandom();

            while (randomCommentator == m_CurrentCommentator)
            {
                randomCommentator = com.GetRandom();
            }

            m_CurrentCommentator = randomCommentator;
        }
        else
        {
            m_CurrentCommentator = Commentator.TJ;
        }
    }

	void CheckInfo(List<CommentaryInfo> choice, bool combat)
	{
		if (choice.Count > 0)
		{
            ChooseCommentator(combat);

            // Works on a clone so the caller's list is untouched, and keeps only entries that list
            // the current commentator; i-- keeps the index on the shifted element.
            var combatClone = choice.Clone();

            for (int i = 0; i < combatClone.Count; i++)
            {
                if (!combatClone[i].Commentator.Contains(m_CurrentCommentator))
                {
                    combatClone.RemoveAt(i);
                    i--;
                }
            }

            // If the chosen commentator has no entry, it picks once more and filters again; the
            // result can still be empty.
            if (combatClone.Count == 0)
            {
                ChooseCommentator(combat);
                combatClone = choice.Clone();
                for (int i = 0; i < combatClone.Count; i++)
                {
                    if (!combatClone[i].Commentator.Contains(m_CurrentCommentator))
                    {
                        combatClone.RemoveAt(i);
                        i--;
                    }
                }
            }
            
            // Removes entries whose Id is already in m_Used.
            for (int i = 0; i < m_Used.Count; i++)
            {
                string obj = m_Used[i];
                var alreadyUsed = combatClone.FindById(obj);
                if (alreadyUsed != null)
                {
                    combatClone.Remove(alreadyUsed);
                }
            }

            if (combatClone.Count > 0)
            {
                var combatRandom = combatClone.GetRandom();

                if (!m_Used.Contains(combatRandom.Id))
                {
                    m_Used.Add(combatRandom.Id);
                }

                combatClone.Remove(combatRandom);
                
                // These two types first delete all current commentary, because Audio.Commentary
                // plays nothing while any commentary object remains.
                if (combatRandom.Type == CommType.MatchEnd || combatRandom.Type == CommType.MinigameStart)
    			{
    				Audio.Instance.DeleteAllSounds(Audio.Type.Commentary);
    			}

                GetClip(combatRandom.FileName.ToLower());
            }
            else if (combat && combatClone.Count > 0)
            {
                CheckInfo(combatClone, combat);
            }
		}
	}

	public void GetCommentary(CommType type, object obj, bool combat = true)
	{
        // New commentary starts only when no commentary object exists, except for MatchEnd and
        // MinigameStart, which always go ahead.
        if ((Audio.Instance.GetAllSounds(Audio.Type.Commentary).Count == 0) ||
            (type == CommType.MatchEnd || type == CommType.MinigameStart))
        {
            CheckInfo(GetCommentaryInfo(type, obj, combat), combat);
        }
	}

	List<CommentaryInfo> GetCommentaryInfo(CommType type, object obj, bool combat)
	{
        // Candidates for the type are then kept only when their CheckConditions accepts the passed
        // object.
        var clipInfo = Data.Instance.Audio.GetCommentaryByType(type, combat);

		List<CommentaryInfo> available = new List<CommentaryInfo> ();
        for (int i = 0; i < clipInfo.Count; i++)
        {
            if (clipInfo[i].CheckConditions(obj))
            {
                available.Add(clipInfo[i]);
            }
        }

		return available;
	}
}
