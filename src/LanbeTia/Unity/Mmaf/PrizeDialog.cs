using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	/// <summary>
	/// Result dialog that shows a prize under a title effect. Input comes back once the dialog has
	/// begun and the subclass has reported the rest of its TaskCount steps loaded.
	/// </summary>
	public abstract class PrizeDialog : Dialog
	{
		protected Task m_OpenedAndLoadedTask;

		private Image m_ImgFxTitle;

		/// <summary>
		/// Increments needed before input comes back, Begin's own included.
		/// </summary>
		protected abstract int TaskCount { get; }

		protected override void Awake()
		{
			base.Awake();
			this.m_ImgFxTitle = this.m_RectRoot.FindComponent<Image>("FxTitle");
			this.m_OpenedAndLoadedTask = new Task(this.TaskCount, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));
		}

		public override void Begin()
		{
			base.Begin();
			this.m_OpenedAndLoadedTask.Increment();
		}

		/// <summary>
		/// Sets the title artwork shown in the title effect.
		/// </summary>
		protected void SetFxTitle(Sprite title)
		{
			this.m_ImgFxTitle.sprite = title;
		}
	}
}
