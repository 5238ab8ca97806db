/*
 * Sets up requirement test data: a temporary match stamp with one round, one turn and one empty
 * cruncher result. It then initialises GameState and, two seconds later, sets training stars on
 * two ids.
 */
using LanbeTia.Unity.Mmaf;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Json;

public class TestRequirement : MonoBehaviour {
    private MatchStamp m_Stamp;

    // Use this for initialization
    void Start () {
        m_Stamp = MatchStamp.Temp();
        m_Stamp.AddNewRound();
        // Index 0 exists because a round was added just above.
        m_Stamp.Rounds[0].AddNewTurn();

        var result = new CruncherResult();
        m_Stamp.Rounds[0].Turns[0].Results.Add(result);

        GameState.Instance.Initialise();
        this.WaitFor(2f, () => {
            GameState.Fighter.Training.SetStars("sp1", 3);
            GameState.Fighter.Training.SetStars("mg1", 2);
        });
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyUp(KeyCode.Space)) {
        }

        if (Input.GetKeyUp(KeyCode.R)) {
        }
	}
}
