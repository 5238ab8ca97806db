using UnityEngine;

[RequireComponent(typeof(AnimationPlayer))]
public class HotspotMarker : MonoBehaviour, ITransitionable
{
	private const float Duration = 0.25f;

	[SerializeField]
	float m_PathTime;

	[SerializeField]
	string m_Environment;

	[SerializeField]
	string m_Screen;

	AnimationPlayer m_Animation;
	UiEffect m_FxActive;
	System.Action<HotspotMarker> m_OnSelected = (arg) => { };
	TransitionType m_LastTransition;

	/// <summary>
	/// Gets the name of the environment.
	/// </summary>
	/// <value>The name of the environment.</value>
	public string Environment
	{
		get
		{
			return m_Environment;
		}
	}

	/// <summary>
	/// Gets the name of the screen.
	/// </summary>
	/// <value>The name of the screen.</value>
	public string Screen
	{
		get
		{
			return m_Screen;
		}
	}

	/// <summary>
	/// Gets the path time.
	/// </summary>
	/// <value>The path time.</value>
	public float Time
	{
		get
		{
			return m_PathTime;
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		m_Animation = GetComponent<AnimationPlayer>();
		m_FxActive = transform.FindComponent<UiEffect>("BtnHotspot/Hotspot/FxHotspot");
	}

	void Start()
	{
		// Starts hidden; because the initial last transition is the default value, this only plays
		// if Exit differs from it.
		Transition(TransitionType.Exit, TransitionDirection.None);
	}

	/// <summary>
	/// Transition to the specific state.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="callback">Callback.</param>
	public void Transition(TransitionType type, TransitionDirection direction, System.Action callback = null)
	{
		// Repeating the current transition skips the animation but still runs the callback, so
		// callers are never left waiting.
		if(m_LastTransition != type)
		{
			// The effect is only driven while its object is active, and it loops only while the
			// marker is shown.
			if(m_FxActive.isActiveAndEnabled)
			{
				if(type == TransitionType.Enter)
				{
					m_FxActive.Loop();
				}
				else
				{
					m_FxActive.Stop();
				}
			}

			m_Animation.Play(type, direction, callback);
			// Recorded after starting the play, so a repeat request made at once takes the skip
			// path.
			m_LastTransition = type;
		}
		else
		{
			callback.AttemptInvoke();
		}
	}

	/// <summary>
	/// Sets the handler for when the marker recieves a selection.
	/// </summary>
	/// <param name="handler">Handler.</param>
	public void SetHandler(System.Action<HotspotMarker> handler)
	{
		// Replaces any previous handler rather than adding to it.
		m_OnSelected = handler;
	}
	
	/// <summary>
	/// Button marker handler.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnBtnMarker(Interaction eventData)
	{
		m_OnSelected(this);
	}
}
