using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// Provides foodservice toasting.
/// Will keep toasting food until all its done or until bin toast is used.
/// </summary>
public class Toaster : PrefabSingleton<Toaster>
{
	#region Props
	[SerializeField]
	private GameObject m_ToastObj;

	private List<Toast> m_Bread;
	private List<MessageState> m_Slices;
	private Toast m_Toast;
	private RectTransform m_Parent;
	private Canvas m_Canvas;

	public bool ToastActive { get { return m_Toast != null; } }
    public bool IsToasting = false;
	#endregion

	void Awake()
	{
		m_Bread = new List<Toast>();
		m_Slices = new List<MessageState>();
		m_Parent = transform.ToRect();
		m_Canvas = m_Parent.GetComponent<Canvas>();

		m_Canvas.worldCamera = MonoSingleton<CameraMan>.Instance.HudCam;
	}

	/// <summary>
	/// Touching Instance makes the toaster; Awake sets up its canvas.
	/// </summary>
	public void Initialise() { }

    #region Toasting
	/// <summary>
	/// Keeps a message for the next popup; with popup set it is toasted now.
	/// </summary>
	public void AddSlice(MessageState slice, bool popup = false)
	{
		m_Slices.Add(slice);

		if (popup)
		{
			PopupToast();
		}
	}

	/// <summary>
	/// Toasts the kept messages; the ones Slice takes leave the list, the rest wait for the next
	/// popup.
	/// </summary>
	public void PopupToast()
	{
		bool toasting = IsToasting || m_Toast != null;

		Slice(m_Slices);

		if (!toasting)
		{
			m_Slices.RemoveRange(0, Mathf.Min(m_Slices.Count, 3));
		}
	}

	/// <summary>
	/// At most the first three messages are toasted per call; a busy toaster shows the next queued
	/// toast instead.
	/// </summary>
	public void Slice (List<MessageState> loaf)
	{
		if (!IsToasting && m_Toast == null)
        {
			if (loaf.Count > 0)
			{
				List<MessageState> toastPieces = new List<MessageState> ();
				int numPieces = (loaf.Count >= 3) ? 3 : loaf.Count;
				toastPieces = loaf.GetRange (0, numPieces);
				IsToasting = true;

				for (int i = 0; i < toastPieces.Count; i++) {
					MessageState piece = toastPieces [i];
                    Toast (piece);

				}
			}
		}
		else
		{
            AddMoreBread();
		}
	}

    public void BinToast()
    {
        if (IsToasting)
        {
			// Stops only this toaster's coroutines; each toast's own timeout is stopped in
			// BurnToast.
			StopAllCoroutines ();

            // Burn our loaf into the ash trey.
			for (int i = 0; i < m_Bread.Count; i++) {
				Destroy (m_Bread [i].gameObject);
			}
			m_Bread = new List<Toast> ();

            BurnToast();
            IsToasting = false;
        }
    }

    public void AddMoreBread()
    {
        // There is more bread waiting to be toasted.
        if (m_Bread.Count > 0)
        {
            PopNextToast();
        }
    }

    public void BurnToast()
    {
        // Burn the toast in the ash tray.
        if (m_Toast != null)
        {
            m_Toast.StopAllCoroutines();
            Destroy(m_Toast.gameObject);
            m_Toast = null;
            IsToasting = false;
        }
    }

	/// <summary>
	/// Puts a text toast for the given message into the toaster.
	/// </summary>
	/// <param name="message">Message.</param>
	private void Toast (MessageState message)
	{
		InfoToast toast = SpawnToast<InfoToast> (m_ToastObj, m_Parent);
		toast.Butter (message);
	}

	
	public void DismissToast()
	{
		if(m_Toast != null)
		{
			// Remove the toast from playback and dismiss toast.
			m_Toast.Cooked += OnToastDismissed;
			m_Toast.Dismiss();
		}
		else
		{
			PopNextToast();
		}
	}
    #endregion

	#region Helpers
	private T SpawnToast<T> (GameObject prefab, RectTransform canvas) where T : Toast
	{
		T toastObj = Utilities.Clone<T>(prefab);
		RectTransform toastRect = toastObj.GetComponent<RectTransform> ();
		toastRect.SetParent (canvas, false);

		AddToastToQueue (toastObj);

		return toastObj;
	}

	/// <param name="bread">The toast to queue up for toasting.</param>
	private void AddToastToQueue (Toast bread)
	{
		// Queued toasts stay hidden until they reach the front of the queue.
		bread.SetActive (false);
		m_Bread.Add (bread);

		PopNextToast ();
	}

	private void OnToastDismissed ()
	{
		if(m_Toast != null && m_Toast.gameObject != null)
		{
			Destroy(m_Toast.gameObject);
			m_Toast = null;
		}

		PopNextToast();
	}

	private void PopNextToast ()
	{
		// The toasting flag clears only once the queue has run dry.
		if (m_Bread.Count == 0)
		{
			IsToasting = false;
		}

		// Only one toast is on screen at a time.
		if (m_Toast == null && m_Bread.Count > 0)
		{
			m_Toast = m_Bread [0];
			m_Toast.SetActive (true);
			m_Toast.Pop ();
			m_Bread.RemoveAt (0);
		}
	}
	#endregion
}
