/*
 * Pairs a target screen type with a list of previous screen types; GetMap builds the fixed table,
 * and Matches compares type names against a target and previous screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class TopBarAnimation
{
	List<Type> m_Previous;
	Type m_Target;
	bool m_Inclusive;

	public TopBarAnimation(Type target, bool inclusive, params Type[] previous)
	{
		m_Previous = previous.ToList();
		m_Target = target;
		m_Inclusive = inclusive;
	}

	public TopBarAnimation(Type target)
	{
		m_Previous = new List<Type>();
		m_Target = target;
	}

	public static List<TopBarAnimation> GetMap()
	{
		return new List<TopBarAnimation>
		{
			new TopBarAnimation(typeof(FighterManagementHud), false, typeof(FighterPresetHud)),
			new TopBarAnimation(typeof(FighterPresetHud), true, typeof(FighterCreationHud)),
			new TopBarAnimation(typeof(FighterCreationHud), true, typeof(FighterPresetHud)),
			new TopBarAnimation(typeof(GymHud), true, typeof(FighterManagementHud), typeof(FighterCreationHud))
		};
	}

	public bool Matches(string target, string previous)
	{
		if(m_Target.Name != target)
		{
			return false;
		}

		if(m_Previous.Count > 0)
		{
			bool contains = m_Previous.Exists(t => t.Name == previous);
			// Inclusive entries match only listed previous names, exclusive ones only unlisted
			// names; e.g. FighterManagementHud after FighterPresetHud gives false.
			return contains == m_Inclusive;
		}

		// An empty previous list matches any previous screen.
		return true;
	}
}
