/*
 * Shows a sponsor advert during combat. Start caches the ad Image found at Sponsor/ImgAd and the
 * AnimationPlayer, so it must run before Show. Show puts a random sponsor sprite on the image and
 * plays the "Play" animation, either at once or one second after starting a camera path.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class CombatAd : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> m_Sponsors;

    private AnimationPlayer m_Player;
    private Image m_Image;

    private void Start()
    {
        this.m_Image = this.transform.FindComponent<Image>("Sponsor/ImgAd");
        this.m_Player = this.GetComponent<AnimationPlayer>();
    }

    private void ToggleImages(bool state)
    {
        this.m_Image.SetActive(state);
    }

    public void Show(float time, Action callback, bool withCamera = true)
    {
        // The sprite is set before any wait, so it is already in place when the animation starts.
        this.m_Image.sprite = this.m_Sponsors[Utilities.GetRandom(0, this.m_Sponsors.Count)];

        if(withCamera)
        {
            MonoSingleton<CameraMan>.Instance.PlayPath("CameraPan3", 0f, 1f, null);
            // With the camera, the ad waits one second after the camera path is started before
            // playing.
            this.WaitFor(1f, new Action(() => {
                this.Play(callback);
            }));
        }
        else
        {
            this.Play(callback);
        }
    }

    private void Play(Action callback)
    {
        this.m_Player.Play("Play", callback);
    }
}
