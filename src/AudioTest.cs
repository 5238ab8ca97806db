/*
 * Opens one horizontal GUI row each frame and calls seven section methods inside it, each with an
 * empty body.
 */
using UnityEngine;

public class AudioTest : MonoBehaviour
{

	void OnGUI()
	{
	GUILayout.BeginHorizontal();

	AnimationStarted();
	Impact();
	StartTurn();
	EndTurn();
	SmallOnes();
	MatchEnd();
	General();

	GUILayout.EndHorizontal();
	}

	void AnimationStarted()
	{
	}

	void Impact()
	{
	}

	void StartTurn()
	{
	}

	void EndTurn()
	{
	}

	void SmallOnes()
	{
	}

	void MatchEnd()
	{
	}

	void General(){
	}

}
