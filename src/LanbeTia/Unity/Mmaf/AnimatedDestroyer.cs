/*
 * Plays the "Motion" clip on an AnimationPlayer found on the same object. Show starts the optional
 * particle system, and Destroy hands off to the inherited timed cleanup.
 */
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
	public class AnimatedDestroyer : EffectHandler
	{
        [SerializeField] private ParticleSystem m_Particle;

        private AnimationPlayer m_Player;

		private void Awake()
		{
			m_Player = transform.GetComponent<AnimationPlayer>();
		}

		public override void Play()
		{
			m_Player.Play("Motion");
		}

        public void Show()
        {
            if (m_Particle != null)
            {
                m_Particle.Play();
            }
        }

        public void Destroy()
        {
            Stop();
        }
	}
}
