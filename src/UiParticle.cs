/*
 * Pooled UI particle driven by its UiParticleSystem. Birth takes a direction and lifetime from the
 * system, Live runs each fixed step and samples the system's curves at the particle's age to set
 * rotation, scale, colour and movement, and Die hands the particle back to the system.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class UiParticle : MonoBehaviour, IWakeable
{
	// Publics
	public void ForceAwake()
	{
		// Lets a caller initialise a pooled particle before Unity runs Awake on it; the m_Rect
		// check then keeps a later Awake from repeating the work.
		Awake();
	}

	// Unity
	private void Awake()
	{
		if(m_Rect != null)
		{
			return;
		}

		m_Image = GetComponent<Image>();
		m_Rect = transform.ToRect();
	}

	private void FixedUpdate()
	{
		Live(Time.deltaTime);
	}

	public void Birth(UiParticleSystem parent)
	{
		m_Direction = parent.Direction.GetDirection();
		m_Direction = parent.PositionLock.Lock(m_Direction);
		m_Direction.Normalize();

		m_Life = parent.Lifetime;
		m_Parent = parent;

		// Zero age and zero time apply the starting look without moving the particle.
		Simulate(0f, 0f);
	}

	public void Live(float deltaTime)
	{
		if(m_Life > 0f)
		{
			// The full lifetime maps to 0 and zero life left maps to 1, so with a 2 second
			// lifetime and 0.5 seconds left the curves are sampled at 0.75.
			float t = Mathf.InverseLerp(m_Parent.Lifetime, 0f, m_Life);
			Simulate(t, deltaTime);
		}
		else if(!m_Immortal)
		{
			// An immortal particle keeps its last state after its life runs out instead of
			// returning to the pool.
			Die();
		}

		m_Life -= Time.deltaTime;
	}

	public void Die()
	{
		m_Parent.KillParticle(this);
	}

	// Private
	private void Simulate(float life, float deltaTime)
	{
		Quaternion rotation = Quaternion.Euler(0f, 0f, m_Parent.Rotation.GetValue(life));
		if(m_Parent.IsLocal)
		{
			m_Rect.localRotation = rotation;
		}
		else
		{
			m_Rect.rotation = rotation;
		}
		
		m_Rect.localScale = Vector3.one * m_Parent.Size.GetValue(life);

		m_Velocity = m_Direction * 	m_Parent.Speed.GetValue(life);

		m_Image.color = m_Parent.Colour.Evaluate(life);

		// Position moves along the birth direction by the speed curve's value times the step.
		m_Rect.localPosition += m_Velocity * deltaTime;
	}

	// References
	private UiParticleSystem m_Parent;
	private RectTransform m_Rect;
	private Image m_Image;

	// Privates
	private Vector3 m_Direction;
	private Vector3 m_Velocity;
	[SerializeField] private float m_Life;
	[SerializeField] private bool m_Immortal;
}
