/*
 * Shows a dialog with a rendered character and hides the HUD while it is open, restoring the HUD
 * on close. A Task built with a count of 2 carries the action that turns input back on. Begin
 * increments it once, and the SetEquipment callback from Start increments it once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class MagazineDialog : Dialog
	{
		private MagazineController m_Controller;
		private RawImage           m_ImgRender;

		private Task m_OpenedAndLoadedTask;

		protected override void Awake()
		{
			base.Awake();

			m_ImgRender  = m_RectRoot.FindComponent<RawImage>("Magazine/ImgRender");
			m_BtnPrimary = m_RectRoot.FindComponent<RectButton>("BtnPrimary");
			
			// The 2 matches the two Increment calls, one in Begin and one in the equipment
			// callback, which may come in either order.
			m_OpenedAndLoadedTask = new Task(2, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));

			// SpawnFighter must run here, before Start, because Start uses m_Controller, which
			// Create fills through its ref argument.
			SpawnFighter();
		}

		protected override void Start()
		{
			base.Start();

			m_Controller.SetEquipment(GameState.Fighter.Customisation, () => m_OpenedAndLoadedTask.Increment());
		}

		public override void Begin()
		{
			base.Begin();

			MonoSingleton<SceneController>.Instance.ToggleHud(false);
			
			m_OpenedAndLoadedTask.Increment();
		}

		public override void Close()
		{
			MonoSingleton<SceneController>.Instance.ToggleHud(true);
			
			base.Close();
		}

		public void OnSfxThump()
		{
			PrefabSingleton<SFXManager>.Instance.PlayUISfx(UISfx.Level);
		}

		public override void OnBtnPrimary(Interaction eventData)
		{
			PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);

			// Input stays off while "PreExit" plays, and the base primary handling runs only after
			// the animation ends.
			m_Animation.Play("PreExit", () =>
			                            {
				                            PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);

				                            base.OnBtnPrimary(eventData);
			                            });
		}

		private void SpawnFighter()
		{
			RenderCharacter character = CharacterRenderer.Create(CharacterType.MagazineMan, m_ImgRender, ref m_Controller);
			// Tying destruction to Closed limits the rendered character's lifetime to this dialog.
			Closed += () => CharacterRenderer.DestroyCharacter(character);
		}
	}
}
