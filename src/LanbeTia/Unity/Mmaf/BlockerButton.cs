/*
 * A RectButton subclass that turns off shrink styling after base setup and leaves pointer down,
 * hold and up empty, so presses do nothing.
 */
namespace LanbeTia.Unity.Mmaf
{
  public class BlockerButton : RectButton
  {
    #region Methods

    protected override void Awaken()
    {
      base.Awaken();
      m_ShrinkStyle = ButtonShrink.None;
    }

    public override void OnPointerDown()
    {
    }

    public override void OnPointerHold(bool hit)
    {
    }

    public override void OnPointerUp(bool hit)
    {
    }

    #endregion Methods
  }
}
