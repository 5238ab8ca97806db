/*
 * Emits pooled UI particles at a fixed rate and supplies the settings that each particle reads
 * while alive. Awake finds the ObjectPool among its children and creates a container for live
 * particles, and Start fills the pool by cloning one pooled particle. Each LateUpdate accumulates
 * time to spawn particles until the duration ends, then the system either restarts or disables
 * itself. Particles read their direction, lifetime and curves through the public properties and
 * call KillParticle to go back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class UiParticleSystem : MonoBehaviour 
{
	// Inspector
	[Header ("Playback")]
	[SerializeField] private float m_Duration;
	[SerializeField] private bool m_Looping;
	[Header ("Emission")]
	[SerializeField] private int m_MaxParticles;
	[SerializeField] private float m_EmitRate;
	[SerializeField] private bool m_InLocalSpace;
	[SerializeField] private AxisLock m_PositionLock;
	[SerializeField] private AxisDirection m_Direction;
	[Header ("Simulation")]
	[SerializeField] private float m_Lifetime;
	[SerializeField] private Gradient m_Colour;
	[SerializeField][Space (8)] private ParticleRange m_Size;
    [SerializeField][Space (8)] private ParticleRange m_Speed;
    [SerializeField][Space (8)] private ParticleRange m_Rotation;

	// Properties
	public bool IsLocal { get { return m_InLocalSpace; } }
	public AxisLock PositionLock { get { return m_PositionLock; } }
    public AxisDirection Direction { get { return m_Direction; } }
    public float Lifetime { get { return m_Lifetime; } }
    public ParticleRange Size { get { return m_Size; } }
    public ParticleRange Speed { get { return m_Speed; } }
    public ParticleRange Rotation { get { return m_Rotation; } }
    public Gradient Colour { get { return m_Colour; } }

    // -------------------------------------------------------------------

    // References
	private List<UiParticle> m_Particles;
	private RectTransform m_Rect;
	private ObjectPool m_Pool;
	private RectTransform m_ParticleParent;

    // Privates
    private float m_EmissionCounter;
    /// <summary>
    /// Time of the last Play or Start; LateUpdate measures the duration from it.
    /// </summary>
    private float m_StartTime;

    // Unity
    private void Awake()
	{
		m_Rect = transform.ToRect();
		m_Pool = GetComponentInChildren<ObjectPool>();
		m_Particles = new List<UiParticle>();

		RectTransform parent = m_Rect;

		// Outside local space, particles go under the parent Canvas, so moving the emitter leaves
		// live particles where they are.
		if(!m_InLocalSpace)
		{
			parent = GetComponentInParent<Canvas>().GetRect();
		}

		m_ParticleParent = UnityFactory.CreateChild<RectTransform>(parent, this.name + "Particles");
	}

    private void Start()
    {
        // The first pooled particle serves as the template, cloned m_MaxParticles - 1 times into
        // the pool before Refresh is called.
        GameObject particle = m_Pool.GetNext(typeof(UiParticle));
        

        for (int i = 0; i < m_MaxParticles - 1; i++)
        {
            RectTransform rect = Utilities.Clone<RectTransform>(particle);
            rect.SetParent(m_Pool.transform, false);
        }

        m_Pool.Refresh();

        m_StartTime = Time.time;
    }

	private void LateUpdate()
    {
        float life = Time.time - m_StartTime;
        Simulate(Time.deltaTime);

        if (life >= m_Duration)
        {
            // Looping restarts the clock through Play. Otherwise disabling the component stops
            // LateUpdate and so stops emission, while spawned particles keep running their own
            // updates.
            if (m_Looping)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }
    }
	
    public void Play()
    {
        m_StartTime = Time.time;
        m_EmissionCounter = 0f;

        enabled = true;
    }

    public void Stop()
    {
        enabled = false;
    }

    public void Simulate(float deltaTime)
    {
        // At an emit rate of 10 the interval is 0.1 seconds, so a 0.25 second frame spawns two
        // particles and carries 0.05 forward.
        float timeForParticleEmission = 1f / m_EmitRate;
        m_EmissionCounter += deltaTime;

        // Because the comparison is strict, a counter exactly equal to the interval waits for the
        // next frame.
        while (m_EmissionCounter > timeForParticleEmission)
        {
            SpawnParticle();
            m_EmissionCounter -= timeForParticleEmission;
        }
    }

	public void SpawnParticle()
	{
		GameObject obj = m_Pool.GetNext(typeof(UiParticle));
		
		// When the pool gives back null, no particle is spawned for this interval.
		if(obj != null)
		{
			RectTransform rect = obj.transform.ToRect();
			// Passing true keeps the particle's world position while moving it under the particle
			// container.
			rect.SetParent(m_ParticleParent, true);

			UiParticle particle = obj.GetComponent<UiParticle>();
			m_Particles.Add(particle);

			// Birth runs before activation, so the first visible frame already has the particle's
			// direction, size and colour.
			particle.Birth(this);
			obj.SetActive(true);
		}
	}

	public void KillParticle(UiParticle particle)
	{
		m_Pool.Return(particle.gameObject, typeof(UiParticle));
		m_Particles.Remove(particle);
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset, filling in these
	/// defaults.
	/// </summary>
	private void Reset()
	{
		m_Duration = 5f;
		m_Looping = false;
		m_MaxParticles = 100;
		m_EmitRate = 10f;

		m_InLocalSpace = true;
		m_PositionLock = new AxisLock(false, false, true);

		m_Lifetime = 2f;
		m_Colour = new Gradient();
		
		m_Size = new ParticleRange(1f);
		m_Speed = new ParticleRange(5f);
		m_Rotation = new ParticleRange(0f);
	}
}
