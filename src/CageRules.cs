/*
 * Shows "TOURNAMENT" or "PRO FIGHT" as the title. Awake finds the title text and Initialise
 * chooses by the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class CageRules : MonoBehaviour
{
    Image m_ImgIcon;
    Text m_TxtTitle;

    void Awake()
    {        
        m_TxtTitle = transform.FindComponent<Text>("Title/TxtTitle");
    }

    public void Initialise(bool isTournament)
    {
        m_TxtTitle.text = isTournament ? "TOURNAMENT" : "PRO FIGHT";       
           
    }
}
