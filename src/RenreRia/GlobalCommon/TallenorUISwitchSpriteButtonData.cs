/*
 * Adds off-state normal and selected sprite names to the on-state pair inherited from the sprite
 * button data. It has content only when both the on-normal and off-normal sprites are set.
 */
using System;

namespace RenreRia.GlobalCommon
{
    [Serializable]
    public class TallenorUISwitchSpriteButtonData : TallenorUISpriteButtonData
    {
        public string offNormalSprite;
        public string offSelectedSprite;

        public TallenorUISwitchSpriteButtonData(string pOnNormalSprite, string pOnSelectedSprite, string pOffNormalSprite, string pOffSelectedSprite) : base(pOnNormalSprite, pOnSelectedSprite)
        {
            offNormalSprite = pOffNormalSprite;
            offSelectedSprite = pOffSelectedSprite;
        }

        public override bool HasContent
        {
            get
            {
                return base.HasContent && !string.IsNullOrEmpty(offNormalSprite);
            }
        }
    }
}
