using UnityEngine;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Attached to FightEffect prefabs. Controls the mc playback and particles.
/// </summary>
public class FightEffectParticles : MonoBehaviour {
	/// <summary>
	/// Optional; Show does nothing when it is left unassigned.
	/// </summary>
	[SerializeField]
	private ParticleSystem m_Particle;
    private AnimationPlayer m_Player;

    private void Awake() {
        m_Player = transform.GetComponent<AnimationPlayer>();
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Space)) {
            // Debug key that replays the "Motion" clip; the null argument passes no completion
            // callback.
            m_Player.Play("Motion", null);
        }
    }

	/// <summary>
	/// Play the particles, if any are assigned.
	/// </summary>
	public void Show() {
		if (m_Particle != null)
			m_Particle.Play ();
	}
}
