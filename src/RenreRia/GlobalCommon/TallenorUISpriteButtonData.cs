/*
 * Serializable normal and selected sprite names for a sprite button. It has content once a normal
 * sprite is set. An empty selected sprite makes the button scale instead of swapping sprites.
 */
using System;

namespace RenreRia.GlobalCommon
{
    [Serializable]
    public class TallenorUISpriteButtonData : TallenorUIWidgetData
    {
        public string normalSprite;
        public string selectedSprite;

        public TallenorUISpriteButtonData(string pNomalSprite, string pSelectSprite)
        {
            normalSprite = pNomalSprite;
            selectedSprite = pSelectSprite;
        }

        public override bool HasContent
        {
            get
            {
                return !string.IsNullOrEmpty(normalSprite);
            }
        }
    }
}
