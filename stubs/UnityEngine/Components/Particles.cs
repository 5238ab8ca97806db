// Engine stand-in: ParticleSystem. No particles are simulated: a system keeps whether it is
// playing; a system that does not loop ends its duration after it was played.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        private bool m_Playing;
        private float m_PlayedAt;

        public float duration => m_Duration;

        public bool isPlaying => m_Playing && (m_Looping || Time.time - m_PlayedAt < m_Duration);

        /// <summary>Plays this system and the systems under it (one already playing goes on).</summary>
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system.isPlaying) continue;
                system.m_Playing = true;
                system.m_PlayedAt = Time.time;
            }
        }

        /// <summary>Stops this system and the systems under it.</summary>
        public void Stop()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                system.m_Playing = false;
            }
        }

        /// <summary>Whether this system or one under it is still playing.</summary>
        public bool IsAlive()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system.isPlaying) return true;
            }
            return false;
        }
    }
}
