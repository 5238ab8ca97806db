/*
 * A single wearable item with a draw layer, a type and an armour flag. Buying it runs the base
 * purchase and then marks its own id as owned by the player's fighter. ToString prints the id
 * inside braces.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;

    [Serializable]
    public class EquipmentProduct : EquippableProduct
    {
        [UnityEngine.SerializeField]
        private EquipmentLayer m_Layer;

        [UnityEngine.SerializeField]
        private EquipmentType m_Type;

        [UnityEngine.SerializeField]
        private bool m_IsArmour;

        public EquipmentLayer Layer
        {
            get
            {
                return m_Layer;
            }
        }

        public EquipmentType Type
        {
            get
            {
                return m_Type;
            }
        }

        public bool IsArmour
        {
            get
            {
                return m_IsArmour;
            }
        }

        public override void Purchase()
        {
            base.Purchase();

            GameState.Fighter.Equipment.Own(Id);
        }

        public override string ToString()
        {
            return "{" + m_Id + "}";
        }
    }
}
