/*
 * Fills one reward slot with the reward type name, its summary text and an icon chosen by type.
 */
using UnityEngine;
using UnityEngine.UI;

public class SponsorReward : MonoBehaviour
{
  Image m_ImgIcon;
  Text m_TxtTitle;
  Text m_TxtAmount;

  [SerializeField]
  Sprite m_Coins, m_Cash, m_Exp;

  void Awake()
  {
    m_ImgIcon = transform.FindComponent<Image>("ImgIcon");
    m_TxtTitle = transform.FindComponent<Text>("TxtTitle");
    m_TxtAmount = transform.FindComponent<Text>("TxtAmount");
  }

  public void Initialise(Reward reward)
  {
    m_TxtTitle.text = reward.Type.ToString();
    m_TxtAmount.text = reward.Summary;

    switch (reward.Type)
    {
      // Coins, cash and experience use serialized sprites. Equipment loads its product image
      // asynchronously. Every other type leaves whatever sprite the slot already had.
      case RewardType.Soft: m_ImgIcon.sprite = m_Coins; break;
      case RewardType.Hard: m_ImgIcon.sprite = m_Cash; break;
      case RewardType.Exp: m_ImgIcon.sprite = m_Exp; break;
      case RewardType.Equipment:
        var variant = reward.GetReward<BrowseableVariant>();
        var product = variant.Product;

        // The image arrives later, so the slot can briefly show its previous sprite.
        product.LoadImage(this, img =>
        {
          m_ImgIcon.sprite = img;
        });

        break;
      case RewardType.MaxEnergy:
      case RewardType.MaxHealth:
      case RewardType.MaxStamina:
      case RewardType.Area:
      case RewardType.TrainingSession:
      default:
        break;
    }
  }
}
