/*
 * A base skin colour shown as a shop product. It counts as available, and as owned, only while it
 * is the fighter's base skin.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SkinColour : BrowseableProduct
{
	public static SkinColour CreateNew ()
	{
		return new SkinColour();
	}

	public override bool IsAvailable ()
	{
		return GameState.Fighter.Customisation.BaseSkin == this;
	}

	public override bool ContainsVariation ( bool owned )
	{
		return IsAvailable() == owned;
	}

	public override List<BrowseableVariation> GetVariations ( bool owned )
	{
		return Variations;
	}

	/// <summary>
	/// Ignores the flag and returns the fighter's current skin colour.
	/// </summary>
	public override BrowseableVariation GetVariation ( bool owned )
	{
		return GameState.Fighter.Customisation.SkinColour;
	}
}
