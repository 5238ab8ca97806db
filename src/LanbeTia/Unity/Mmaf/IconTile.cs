/*
 * Base tile that shows an icon loaded from its game data, with an optional spinner while loading.
 * PopulateWith starts LoadIcon unless a subclass turns AutoLoadIcon off, and when the load
 * completes the spinner is hidden and the caller's callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public abstract class IconTile<T> : Tile<T> where T : class, IGameData
	{
		protected Image m_ImgSpinner;
		protected Image m_ImgIcon;

		protected virtual string ImgIconPath
		{
			get { return "ImgIcon"; }
		}

		protected virtual bool AutoLoadIcon
		{
			get { return true; }
		}

		protected override void Awaken()
		{
			base.Awaken();
			// Needs base.Awaken to run first, because that is where m_Transform is set to the
			// "Button" child; a missing spinner child is tolerated by the null checks below.
			m_ImgSpinner = m_Transform.FindComponent<Image>("ImgSpinner");
			m_ImgIcon = m_Transform.FindComponent<Image>(ImgIconPath);
		}

		protected override void PopulateWith(T data)
		{
			Assets.StopLoadingByHost(m_ImgIcon);

			if (AutoLoadIcon) LoadIcon(data as GameData);
		}

		protected void LoadIcon(GameData data, string suffix = null, Action callback = null)
		{
			ResetSpinner();
			m_ImgIcon.LoadAndApplyIcon(data.SpriteId, new SpriteLoader(data.LoadImage), () =>
			{
				HideSpinner();
				callback.AttemptInvoke();

			}, suffix);
		}

		protected void ResetSpinner()
		{
			if (m_ImgSpinner != null)
			{
				m_ImgSpinner.SetActive(true);
				m_ImgSpinner.transform.localRotation = Quaternion.identity;
			}
		}

		protected void HideSpinner()
		{
			if (m_ImgSpinner != null)
			{
				m_ImgSpinner.SetActive(false);
			}
		}
	}
}
