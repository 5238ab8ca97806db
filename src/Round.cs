using System.Collections.Generic;

/// <summary>
/// Data for each round
/// </summary>
public class Round 
{
	public int RoundNumber { get; private set; }

	//Has to be a list as there might be multiple point earnings per turn
	public List<int> Points { get; private set; }

	//Set defaults
	public Round()
	{
		RoundNumber = 0;
		Points = new List<int>();
	}

	public void SetRoundNumber( int roundNumber )
	{
		RoundNumber = roundNumber;
	}

	public void SetPoints( List<int> points)
	{
		// The caller's list is kept without copying, so later changes to it show here.
		Points = points;
	}
}
