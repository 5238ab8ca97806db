/*
 * Drives a displayed character model. Awake finds the silhouette, shadow, loader canvas,
 * ItemEquipper and named effects beneath this transform. Without an equipper, Awake loads an
 * animator controller from an asset bundle onto the child Animator. With one, SetEquipment loads
 * the controller, hands it to the equipper, and OnEquipped adopts the Animator it returns, hides
 * the silhouette and maps body-part attachment points. Update applies the drag spin set by
 * SetVelocity and decays it with friction. Subclasses override ForcedAnimator to replace
 * m_ControllerType, but only on the Awake path without an equipper.
 */
#region Using Statements
using UnityEngine;
using System;
using System.Collections.Generic;
#endregion

public class FighterController : MonoBehaviour
{
	#region Extra Variables
	/// <summary>
	/// Prefix for controller asset paths; LoadAnimatorController appends the folder name and the
	/// lower-cased type name.
	/// </summary>
	protected const string AnimatorRoot = "animations/controllers/character/";

	/// <summary>
	/// RotateSpeed scales drag deltas, Threshold is compared with the squared velocity below which
	/// spin stops, and Friction is the fraction of velocity removed each frame.
	/// </summary>
	public const float RotateSpeed = 0.01f;
	public const float Threshold = 0.2f;
	public const float Friction = 0.1f;

	/// <summary>
	/// Maps each animator type to its bundle subfolder; LoadAnimatorController indexes it directly,
	/// so any type other than None without an entry throws KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<AnimatorType, string> AnimatorFolders = new Dictionary<AnimatorType, string>()
	{
		{ AnimatorType.Coach, "combat" },
		{ AnimatorType.Combat, "combat" },
		{ AnimatorType.TaleofTapes, "combat" },
		{ AnimatorType.Referee, "combat" },
		{ AnimatorType.RingGirl, "combat" },
		{ AnimatorType.Announcer, "combat" },
		{ AnimatorType.CommentatorTJ, "combat" },
		{ AnimatorType.CommentatorJavier, "combat" },
		{ AnimatorType.Cameraman, "combat" },
		{ AnimatorType.MuayThaiTapToFill, "minigames" },
		{ AnimatorType.MuayThaiGolfBar, "minigames" },
		{ AnimatorType.KickboxingTapToFill, "minigames" },
		{ AnimatorType.BoxingTapToFill, "minigames" },
		{ AnimatorType.BoxingMatchColours, "minigames" },
		{ AnimatorType.KickboxingSwingBarPlayer, "minigames" },
		{ AnimatorType.KickboxingSwingBarOpponent, "minigames" },
		{ AnimatorType.WrestlingGolfBarPlayer, "minigames" },
		{ AnimatorType.WrestlingGolfBarOpponent, "minigames" },
		{ AnimatorType.WrestlingDotToDotPlayer, "minigames" },
		{ AnimatorType.WrestlingDotToDotOpponent, "minigames" },
		{ AnimatorType.JuJitsuDotToDotPlayer, "minigames" },
		{ AnimatorType.JuJitsuDotToDotOpponent, "minigames" },
		{ AnimatorType.JuJitsuMatchColoursPlayer, "minigames" },
		{ AnimatorType.JuJitsuMatchColoursOpponent, "minigames" },
		{ AnimatorType.ScreenIdle, "general" },
		{ AnimatorType.ShopIdle, "general" },
		{ AnimatorType.Rewards, "general" },
		{ AnimatorType.FighterCreationIdle, "general" },
		{ AnimatorType.AchievementIdle, "general" },
		{ AnimatorType.FighterPresetIdle, "general" },
		{ AnimatorType.EquipmentReward, "general" },
		{ AnimatorType.GroundPleb, "plebs" },
	};

	/// <summary>
	/// Bone names that FindAttachmentPoints searches for under the animator's transform; Center
	/// holds null and so maps to this object's parent instead.
	/// </summary>
	private static readonly Dictionary<Locations, string> BodyPartLocations = new Dictionary<Locations, string>()
	{
		{ Locations.LeftHand, "Bip001 L Hand" },
		{ Locations.RightHand, "Bip001 R Hand" },
		{ Locations.LeftKnee, "Bip001 L Calf" },
		{ Locations.RightKnee, "Bip001 R Calf" },
		{ Locations.LeftFoot, "Bip001 L Toe0" },
		{ Locations.RightFoot, "Bip001 R Toe0" },
		{ Locations.LeftElbow, "Bip001 L Forearm" },
		{ Locations.RightElbow, "Bip001 R Forearm" },
		{ Locations.Center, null },
		{ Locations.Chest, "Bip001 Spine1" },
		{ Locations.Neck, "Bip001 Neck" },
		{ Locations.Hip, "Bip001 Pelvis" },
	};
	#endregion

	#region Inspector Variables
	/// <summary>
	/// Controller type loaded by Awake and SetEquipment; None makes LoadAnimatorController pass
	/// null to its callback.
	/// </summary>
	[SerializeField]
	protected AnimatorType m_ControllerType;
	/// <summary>
	/// Value ResetAnimation writes to the State parameter; when zero, the load callbacks skip
	/// ResetAnimation.
	/// </summary>
	[SerializeField]
	private int m_DefaultState;
	#endregion

	#region Member Variables
	/// <summary>
	/// Stays null until FindAttachmentPoints runs after equipping, and GetAttachPoint falls back to
	/// this transform until then.
	/// </summary>
	protected Dictionary<Locations, Transform> m_Attachments;
	/// <summary>
	/// Effects keyed by GameObject name, gathered from the Effects child in Awake; two effects with
	/// the same name make Dictionary.Add throw.
	/// </summary>
	protected Dictionary<string, UiEffect> m_Fx;

	protected ItemEquipper m_Equipper;
	/// <summary>
	/// Either the child Animator found in Awake or the one OnEquipped receives from the equipper;
	/// it can be null, which SetState checks.
	/// </summary>
	protected Animator m_Animator;

	/// <summary>
	/// Captured in Awake so ResetRotatation, called from OnDisable, can undo any drag spin.
	/// </summary>
	private Quaternion m_OriginalRotation;
	private Transform m_Transform;
	/// <summary>
	/// Only x is used, as degrees of yaw applied per frame; SetVelocity forces y to zero.
	/// </summary>
	private Vector2 m_Velocity;

	private GameObject m_Silhouette;
	private GameObject m_Shadow;

	private Canvas m_Loader;
    #endregion

    #region Properties
    /// <summary>
    /// True once OnEquipped hides the silhouette; ToggleLoader shows it again, so this reads false
    /// for the whole of each equipment load.
    /// </summary>
    public bool Loaded
    {
        get { return !m_Silhouette.activeInHierarchy; }
    }

	public Animator FighterAnimator
	{
		get { return m_Animator; }
	}

	protected virtual AnimatorType ForcedAnimator
	{
		get { return AnimatorType.None; }
	}
    #endregion

    #region Monobehaviour Functions
    protected virtual void Awake()
	{
		m_Transform = transform;
		m_OriginalRotation = m_Transform.localRotation;

		m_Silhouette = m_Transform.FindGameObject("Silhouette");
		m_Shadow = m_Transform.FindGameObject("BlobShadowSet");

		m_Equipper = GetComponentInChildren<ItemEquipper>();
		m_Loader = GetComponentInChildren<Canvas>();

		if (m_Shadow != null)
			m_Shadow.SetActive(false);

		if (m_Equipper == null)
		{
			m_Animator = GetComponentInChildren<Animator>();

			// A controller is only assigned when the child animator has none, so one set on the
			// prefab is kept.
			if (m_Animator != null && m_Animator.runtimeAnimatorController == null)
			{
				if (ForcedAnimator != AnimatorType.None)
					m_ControllerType = ForcedAnimator;
				else if (m_ControllerType == AnimatorType.None)
					Debug.LogWarning("Animator type is none!\n", this);

				// Loading is asynchronous, so the controller is applied whenever the asset
				// arrives.
				LoadAnimatorController(m_ControllerType, (controller) =>
				{
					m_Animator.runtimeAnimatorController = controller;
					m_Animator.applyRootMotion = false;
					if (m_DefaultState != 0) ResetAnimation();
				});
			}
		}

		m_Fx = new Dictionary<string, UiEffect>();
		List<UiEffect> fx = m_Transform.FindComponents<UiEffect>("Effects");
		fx.ForEach((UiEffect _fx) => { m_Fx.Add(_fx.name, _fx); });
	}

	/// <summary>
	/// Restores the facing captured in Awake, so the fighter reappears unrotated after being
	/// disabled.
	/// </summary>
	void OnDisable()
	{
        ResetRotatation();
	}

	protected virtual void Update()
    {
		// Example: velocity (0.4, 0) has sqrMagnitude 0.16, below 0.2, so it snaps to zero;
		// velocity (0.5, 0) gives 0.25, so the model turns 0.5 degrees this frame and the velocity
		// decays to 0.45.
		if (m_Velocity.sqrMagnitude < Threshold)
			m_Velocity = Vector2.zero;

		m_Transform.Rotate(0.0f, -m_Velocity.x, 0.0f);

		m_Velocity -= (m_Velocity * Friction);

        // T sets Determined and clears Sparked; Y does the reverse. Both keys leave exactly one of
        // the two flags true.
        if (Input.GetKeyUp(KeyCode.T))
        {
            m_Animator.SetBool("Determined", true);
            m_Animator.SetBool("Sparked", false);
        }

        if (Input.GetKeyUp(KeyCode.Y))
        {
            m_Animator.SetBool("Determined", false);
            m_Animator.SetBool("Sparked", true);
        }
    }
    #endregion

    #region Library Functions
    /// <summary>
    /// Calls SetActive(true) on this fighter and shows the silhouette for both values of state;
    /// state only switches the loader canvas, and false also hides the equipper.
    /// </summary>
    public void ToggleLoader(bool state)
    {
        this.SetActive(true);

		m_Loader.SetActive(state);
		m_Silhouette.SetActive(true);

		if (!state)
			m_Equipper.SetActive(false);
	}

	/// <summary>
	/// Order: show the loader, activate the equipper, load the controller, equip with it, then run
	/// OnEquipped (which calls the callback) and finally ResetAnimation.
	/// </summary>
	public virtual void SetEquipment(CustomiseState equipment, Action callback = null)
    {
		ToggleLoader(true);
		m_Equipper.SetLayer(m_Equipper.gameObject.layer);
		m_Equipper.SetActive(true);

		LoadAnimatorController(m_ControllerType, (controller) =>
		{
			m_Equipper.Equip(controller, equipment, (animator) =>
			{
				OnEquipped(animator, callback);
				if (m_DefaultState != 0) ResetAnimation();
			});
		});
	}

	/// <summary>
	/// Cancels asset loads started with the equipper as host; once loading has finished, this does
	/// nothing.
	/// </summary>
	public void StopEquipmentLoading()
	{
		if (!Loaded)
			Assets.StopLoadingByHost(m_Equipper);
	}

	/// <summary>
	/// Returns the character to their idle state.
	/// </summary>
	public virtual void ResetAnimation()
    {
		SetState(m_DefaultState);
	}

	public void PlayEffect(CharacterFx type, Action callback = null)
    {
		// Example: a type named Preset looks up "FxCharacterPreset". A missing effect only logs a
		// warning and still invokes the callback, so callers waiting on it carry on.
		string effectName = "FxCharacter" + type.ToString();

		if (m_Fx.ContainsKey(effectName))
			m_Fx[effectName].Play(callback);
		else
        {
			Debug.LogWarning("Couldn't find fx of type: " + effectName + "\n", this);
			callback.AttemptInvoke();
		}
	}

    /// <summary>
    /// Moves the character as an object when the fighter display is dragged.
    /// </summary>
    public void SetVelocity(Vector2 deltaPos)
    {
        // Dividing by deltaTime turns the drag into per-frame degrees used by Update. Example: a
        // 30-pixel drag at deltaTime 0.02 gives 30 × 0.01 / 0.02 = 15 degrees on the next frame,
        // then 13.5.
        Vector2 speed = deltaPos * RotateSpeed;

        m_Velocity = speed / Time.deltaTime;
        m_Velocity.y = 0.0f;
    }

	public void StopRotation()
	{
		m_Velocity = Vector2.zero;
	}

	public void ResetRotatation()
    {
		m_Transform.localRotation = m_OriginalRotation;
	}

    /// <summary>
    /// Sets an animator parameter
    /// </summary>
    ///  <param name="state">Index of the animation</param>
    public void SetState(int state)
	{
		if (m_Animator != null)
			m_Animator.SetInteger("State", state);
	}

	/// <summary>
	/// Returns this transform when attachments are not mapped yet, or when the bone search found
	/// nothing for that location.
	/// </summary>
	public Transform GetAttachPoint(Locations location)
	{
		if (m_Attachments != null && m_Attachments.ContainsKey(location) && m_Attachments[location] != null)
			return m_Attachments[location];
        return transform;
	}

    protected void FindAttachmentPoints()
	{
		// Without an animator, the previous map, or null, is kept.
		if (m_Animator != null)
		{
			m_Attachments = new Dictionary<Locations, Transform>();

			foreach(KeyValuePair<Locations, string> pair in BodyPartLocations)
			{
				if (!string.IsNullOrEmpty(pair.Value))
					m_Attachments.Add(pair.Key, m_Animator.transform.Search(pair.Value));
				else
					m_Attachments.Add(pair.Key, transform.parent);
			}
		}
	}

	/// <summary>
	/// Hiding the silhouette is what makes Loaded true. Turning off root motion keeps clips from
	/// moving the transform, and Rebind binds the new animator to its rig before the attachment
	/// bones are searched.
	/// </summary>
	protected virtual void OnEquipped(Animator animator, Action callback)
	{
        m_Equipper.SetLayer(gameObject.layer);
        m_Silhouette.SetActive(false);

		if (m_Shadow != null)
			m_Shadow.SetActive(true);

		m_Animator = animator;
		m_Animator.applyRootMotion = false;
		m_Animator.Rebind();

		FindAttachmentPoints();

		callback.AttemptInvoke();
	}
    #endregion

    #region Static Functions
    public static void LoadAnimatorController(AnimatorType type, Action<RuntimeAnimatorController> callback)
	{
		// For None the callback runs at once with null, and nothing is loaded.
		if (type == AnimatorType.None)
        {
			callback.Invoke(null);
			return;
		}

		string folderType = AnimatorFolders[type];
		string animName = type.ToString().ToLower();

		string bundle = "animations/" + folderType;
		// Example: Rewards gives the bundle "animations/general" and the path
		// "animations/controllers/character/general/rewards.controller".
		string path = AnimatorRoot + folderType + "/" + animName + ".controller";

		Assets.LoadAsset<RuntimeAnimatorController>(Game.Instance, bundle, path, callback);
	}
    #endregion
}
