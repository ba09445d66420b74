/*
 * Pairs a display name and an image layer with the action the combo box runs after making that
 * layer the only visible one.
 */
using System;
using NORVOLOR.Mustang.Data.Image;

namespace NORVOLOR.Mustang.Controls
{
    internal class ImageLayerTogglingComboBoxItem
    {
        public ImageLayerTogglingComboBoxItem(string itemName, IImageLayer imageLayer, Action itemSelectedAction)
        {
            ItemName = itemName;
            ImageLayer = imageLayer;
            ItemSelectedAction = itemSelectedAction;
        }

        public string ItemName { get; }
        public IImageLayer ImageLayer { get; }

        public Action ItemSelectedAction { get; }
    }
}
