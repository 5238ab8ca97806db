/*
 * Shows a sale pack as a tile, with its name in upper case and its artwork in the ImgBg image.
 */
namespace LanbeTia.Unity.Mmaf
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    using LanbeTia.Unity.Bundles;

    public class SalePackTile : IconTile<CurrencyProduct>
    {
        private Text m_TxtName;

        protected override string ImgIconPath
        {
            get { return "ImgBg"; }
        }        

        /// <summary>
        /// Automatic loading is off so that PopulateWith can load the icon itself with the SaleTile
        /// suffix, distinct from the SaleDialog suffix used by SalePackDialog.
        /// </summary>
        protected override bool AutoLoadIcon
        {
            get { return false; }
        }

        protected override void Awaken()
        {
            base.Awaken();

            m_TxtName = m_Transform.FindComponent<Text>("Txt");
        }

        protected override void PopulateWith(CurrencyProduct data)
        {
            m_TxtName.text = data.Name.ToUpper();
            LoadIcon(data, suffix: "SaleTile");
        }
    }
}
