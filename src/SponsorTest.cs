/*
 * Debug OnGUI screen for sponsors: request a new sponsor, trigger a sponsor update, and list the
 * fighter's active sponsors with Swap or Claim buttons. Sponsor definitions come from the Data
 * singleton, while each fighter's progress is a SponsorState under GameState.Fighter.Sponsors.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTia.Unity.Mmaf;

public class SponsorTest : MonoBehaviour 
{
    // Unity
    private void Awake()
    {
        // GameState has to be initialised before OnGUI reads GameState.Fighter.
        Singleton<GameState>.Instance.Initialise();
    }

    private void OnGUI() 
	{
		// New sponsors can be requested only while HasNew is false; otherwise the screen shows a
		// wait message.
		if(!GameState.Fighter.Sponsors.HasNew)
		{
			if(GUILayout.Button("Get New Sponsor"))
			{
				GetNewSponsor(true);
			}
		}
		else
		{
			GUILayout.Box("Come back tomorrow");
		}

		if(GUILayout.Button("Update Sponsors"))
		{
			UpdateSponsors();
		}

		GUILayout.Space(20f);

		GUILayout.Box("Active");

		GUILayout.BeginHorizontal();
		List<SponsorState> sponsors = GameState.Fighter.Sponsors.Active;
		for(int i = 0; i < sponsors.Count; ++i)
		{
			GUILayout.BeginVertical();
			DrawSponsor(sponsors[i]);

			if(!sponsors[i].IsComplete)
			{
				// Swap is shown only for incomplete sponsors and only while no swap has happened
				// yet. It removes the sponsor through Swap and adds a replacement with fresh set
				// to false.
				if(!GameState.Fighter.Sponsors.HasSwapped)
				if(GUILayout.Button("Swap"))
				{
					GameState.Fighter.Sponsors.Swap(sponsors[i]);
					GetNewSponsor(false);
				}
			}
			else
			{
				// Completed sponsors offer Claim instead, which passes them to Complete.
				if(GUILayout.Button("Claim"))
				{
					GameState.Fighter.Sponsors.Complete(sponsors[i]);
				}
			}

			GUILayout.EndVertical();
			GUILayout.Space(10f);
		}
		GUILayout.EndHorizontal();
	}

	private void DrawSponsor(SponsorState sponsor) 
	{
		// The sponsor definition is looked up by Id so its requirement, level range and flags can
		// be shown beside the tracked progress.
		Sponsor instance = Singleton<Data>.Instance.Sponsor.GetSponsor(sponsor.Id);

		string text = (sponsor.Id + "\n");
		text += ("Req: " + sponsor.Progress + " / " + instance.TaskRequirement.Max + "\n");
		text += ("LvL: " + instance.MinLevel + " - " + instance.MaxLevel + "\n");
		text += ("Tut: " + instance.IsTutorial + "\n");
		text += ("Eli: " + instance.IsElite + "\n");
		text += ("Type: " + instance.Type + "\n");
		text += ("Complete: " + sponsor.IsComplete);

		if(sponsor.IsComplete)
		{
			text = text.Recolour(Color.green);
		}

		GUILayout.Box(text);
    }

	private void GetNewSponsor(bool fresh)
	{
		// Nothing is added when AllowMore is false, or when the data has no sponsor to give, which
		// is logged.
		if(GameState.Fighter.Sponsors.AllowMore)
		{
			Sponsor sponsor = Singleton<Data>.Instance.Sponsor.GetNewSponsor();
			
			if(sponsor != null)
			{
				Debug.Log("Got " + sponsor.Id);
				GameState.Fighter.Sponsors.Add(sponsor, fresh);
			}
			else
			{
				Debug.Log("No Sponsors");
			}
		}
	}

	private void UpdateSponsors()
	{
		SponsorTracker stamp = new SponsorTracker();
		FighterStamp fighter = new FighterStamp();
		CustomiseState custom = new CustomiseState();

		fighter.Won = 1;
		custom.EquipItem(Singleton<Data>.Instance.Stock.GetEquipmentVariant("eqp164"));

		// Passes a newly constructed SponsorTracker to UpdateActive on the sponsor data.
		Singleton<Data>.Instance.Sponsor.UpdateActive(stamp);
	}

}
