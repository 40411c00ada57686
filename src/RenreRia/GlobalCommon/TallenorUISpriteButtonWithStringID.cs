/*
 * Sprite button that also carries a string identifier. The identifier is set in the inspector
 * through stringId and exposed through ITallenorUIStringIdentifier. Init passes the stored value
 * back through the property after the base setup.
 */
using UnityEngine;

namespace RenreRia.GlobalCommon
{
    [AddComponentMenu("RenreRia/Global Common/UI/Sprite Button (String ID)")]
    public class TallenorUISpriteButtonWithStringID : TallenorUISpriteButton, ITallenorUIStringIdentifier
    {
        public string stringId;

        public string StringIdentifier
        {
            get
            {
                return stringId;
            }

            set
            {
                stringId = value;
            }
        }

        protected override void Init()
        {
            base.Init();
            StringIdentifier = stringId;
        }
    }
}
