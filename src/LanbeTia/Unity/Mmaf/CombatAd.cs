/*
 * Shows a randomly chosen sponsor image, reports its sprite name to analytics, optionally pans the
 * camera first, then plays the "Play" animation and passes the caller's callback to the animation
 * player. Start must have run before Show, since it caches the image and the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CombatAd : MonoBehaviour
    {
        [SerializeField] List<Sprite> m_Sponsors;
        AnimationPlayer m_Player;
        Image m_Image;

        void Start()
        {
            m_Image = transform.FindComponent<Image>("Sponsor/ImgAd");
            m_Player = GetComponent<AnimationPlayer>();
        }

        void ToggleImages(bool state)
        {
            m_Image.SetActive(state);
        }

        public void Show(bool withCamera, float time, Action callback)
        {
            var sprite = m_Sponsors[Utilities.GetRandom(0, m_Sponsors.Count)];
            m_Image.sprite = sprite;
            Singleton<MMAFAnalytics>.Instance.CombatAd(sprite.name);

            if (withCamera)
            {
                CameraMan.Instance.PlayPath("CameraPan3");
                // The delay is a fixed second from the start of the camera path, whatever the
                // path's length.
                this.WaitFor(1f, () => Play(callback));
            }
            else
            {
                Play(callback);
            }
        }

        void Play(Action callback)
        {
            m_Player.Play("Play", callback);
        }
    }
}
