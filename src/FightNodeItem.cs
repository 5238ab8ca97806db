/*
 * Shows a fight node on the map. On wake it caches a champion variant and a standard variant, each
 * with its own star objects. On populate it shows the variant that matches the node, lights stars
 * up to the earned count in both variants and prints the node number. Locking flips both variants'
 * togglers together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FightNodeItem : MapNodeItem<FightNode>
{
	private ObjectToggler m_ChampionToggler;
	private ObjectToggler m_StandardToggler;
	private RectTransform m_Champion;
	private RectTransform m_Standard;
	/// <summary>
	/// Holds one list of star objects per variant, champion first, and both lists are updated
	/// together.
	/// </summary>
	private List<List<GameObject>> m_Stars;
	private Text m_TxtNumber;

	protected override void Awake()
	{
		base.Awake();

		m_Champion = m_Transform.FindRect("Champion");
		m_Standard = m_Transform.FindRect("Standard");
		m_ChampionToggler = m_Champion.GetComponent<ObjectToggler>();
		m_StandardToggler = m_Standard.GetComponent<ObjectToggler>();
		m_Stars = new List<List<GameObject>>
		{
			FindStars(m_Champion),
			FindStars(m_Standard),
		};
		m_TxtNumber = m_Standard.FindComponent<Text>("TxtNumber");
	}

	protected override void PopulateWith(FightNode data)
	{
		base.PopulateWith(data);

		m_Champion.SetActive(data.IsChampion);
		m_Standard.SetActive(!data.IsChampion);

		var stars = GameState.Fighter.Story.GetStarCount(data.Id);
		var maxStars = m_Stars.Max(l => l.Count);
		// The loop runs to the longest list's count and indexes every list, so each variant needs
		// at least that many stars; for example, 2 earned of 3 lights indices 0 and 1.
		for (var i=0; i<maxStars; ++i)
		{
			m_Stars.ForEach(s => s[i].SetActive(i < stars));
		}

		m_TxtNumber.text = data.Number.ToString("N0");
	}

	public override void ToggleLocked(bool locked)
	{
		base.ToggleLocked(locked);
		// The togglers take true for the unlocked state.
		m_ChampionToggler.SetState(!locked);
		m_StandardToggler.SetState(!locked);
	}

	private static List<GameObject> FindStars(RectTransform parent)
	{
		return parent.FindComponents<RectTransform>("Stars").Extract(r => r.gameObject);
	}
}
