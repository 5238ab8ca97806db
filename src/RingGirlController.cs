/*
 * Ring girl using the RingGirl controller. Awake caches the first Text beneath it, and
 * SetBoardText writes the round number there; for example, round 3 shows "3".
 */
#region Using Statements
using UnityEngine;
using UnityEngine.UI;
#endregion

public class RingGirlController : FighterController
{
	#region Member Variables
	private Text m_TxtBoard;
	#endregion

	#region Properties
	protected override AnimatorType ForcedAnimator
	{
		get { return AnimatorType.RingGirl; }
	}
	#endregion

	#region Monobehaviour Functions
	protected override void Awake()
	{
		base.Awake();

		m_TxtBoard = transform.GetComponentInChildren<Text>();
	}
	#endregion

	#region Library Functions
	public void SetBoardText(int round)
	{
		m_TxtBoard.text = round.ToString();
	}
	#endregion
}
