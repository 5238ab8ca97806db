/*
 * A tile typed on ButtonTileData, which only stores the action to run on selection; PopulateWith
 * takes nothing from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ButtonTile : Tile<ButtonTileData> {
        protected override void PopulateWith(ButtonTileData data) {
        }
    }

    public class ButtonTileData : GameData {
        public ButtonTileData(Action onSelected) {
            OnSelected = onSelected;
        }

        public Action OnSelected { get; private set; }
    }
}
