using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon for one fighter weakness. The icon's sprite being set or null marks whether it has content.
/// </summary>
[RequireComponent (typeof(AnimationPlayer))]
public class Weakness : MonoBehaviour 
{
    private AnimationPlayer m_Animation;
    private GameObject m_GameObject;
    private Image m_ImgIcon;
    
    /// <summary>
    /// False when this object or any of its parents is inactive.
    /// </summary>
    public bool Active { get { return m_GameObject.activeInHierarchy; } }

    private void Awake()
    {
        m_ImgIcon = transform.FindComponent<Image>("ImgBg");
        m_Animation = GetComponent<AnimationPlayer>();
        m_GameObject = gameObject;
    }

    /// <summary>
    /// Sets the image of the weakness.
    /// </summary>
    /// <param name="image"></param>
    public void SetImage(Sprite image)
    {
        m_GameObject.SetActive(true);
        m_ImgIcon.sprite = image;
    }

    /// <summary>
    /// Called to hide the weakness.
    /// </summary>
    public void Disable()
    {
        m_GameObject.SetActive(false);
        // Clearing the sprite stops Toggle(true) from showing it again until SetImage is called.
        m_ImgIcon.sprite = null;
    }

    /// <summary>
    /// Plays an animation for whenever the weakness is applied.
    /// </summary>
    public void Pop()
    {
        m_Animation.Play("Pop");
    }

    /// <summary>
    /// Called to enable or disable the weakness.
    /// </summary>
    /// <param name="state"></param>
    public void Toggle(bool state)
    {
        // If we want to disable it, just disable it.
        if(!state)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Turning it on only works if a sprite was set, so empty weaknesses stay hidden.
            if(m_ImgIcon.sprite != null)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
