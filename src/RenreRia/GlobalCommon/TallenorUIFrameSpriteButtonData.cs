/*
 * Serializable sprite names for the frame button: the content sprite plus normal and selected
 * frame sprites. HasContent depends only on the content sprite, so the frame names may be empty.
 */
using System;

namespace RenreRia.GlobalCommon
{
    [Serializable]
    public class TallenorUIFrameSpriteButtonData : TallenorUIWidgetData
    {
        public string sprite;
        public string frameNormalSprite;
        public string frameSelectedSprite;

        public TallenorUIFrameSpriteButtonData(string pSprite, string pFrameNormalSprite, string pFrameSelectSprite)
        {
            sprite = pSprite;
            frameNormalSprite = pFrameNormalSprite;
            frameSelectedSprite = pFrameSelectSprite;
        }

        public override bool HasContent
        {
            get
            {
                return !string.IsNullOrEmpty(sprite);
            }
        }
    }
}
