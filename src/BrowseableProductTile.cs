/*
 * Shows a browseable product's icon as a tile and hides the loading spinner once the icon has
 * loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LanbeTia.Unity.Mmaf;

public class BrowseableProductTile : IconTile<BrowseableProduct>
{
	protected override void PopulateWith(BrowseableProduct data)
	{
		ResetSpinner();
		m_ImgIcon.LoadAndApplyIcon(data.Id, data.LoadImage, () => m_ImgSpinner.SetActive(false));
	}
}
