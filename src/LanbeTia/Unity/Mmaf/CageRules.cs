/*
 * Sets a title text to TOURNAMENT or PRO FIGHT; Awake finds the text, so it must run before
 * Initialise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
  public class CageRules : MonoBehaviour
  {
    private Image m_ImgIcon;
    private Text m_TxtTitle;

    private void Awake()
    {
      m_TxtTitle = transform.FindComponent<Text>("Title/TxtTitle");
    }

    public void Initialise(bool isTournament)
    {
      m_TxtTitle.text = isTournament ? "TOURNAMENT" : "PRO FIGHT";
    }
  }
}
