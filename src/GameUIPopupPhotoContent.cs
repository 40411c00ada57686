/*
 * Shows a photo in a popup and widens or narrows the UITexture so its aspect ratio matches the
 * photo. The height stays fixed, and the optional background keeps its margin around the texture.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/Popup Photo - Content")]
public class GameUIPopupPhotoContent : MonoBehaviour
{
    public GameObject photoBackground;
    UITexture mUITexture;
    #region Unity Function

    #endregion

    #region GameUIPopupContent Implement
    public Texture TextureContent
    {
        set
        {
            if (mUITexture == null)
            {
                mUITexture = GetComponent<UITexture>();
            }
            mUITexture.mainTexture = value;

            float textureWidth;
            float textureHeight;
            // Resize UITexture due to texture ratio.
            if (value != null)
            {
                textureWidth = value.width;
                textureHeight = value.height;
            }
            else
            {
                // Without a texture, the screen's aspect ratio is used instead.
                textureWidth = Screen.width;
                textureHeight = Screen.height;
            }

            // Both ratios are height over width. For example, a 400x300 widget (0.75) showing a
            // 1600x900 photo (0.5625) gives a stretch of 1.333, so the width becomes 533.
            float sourceRatio = (float)mUITexture.height / mUITexture.width;
            float currentRatio = textureHeight / textureWidth;
            StretchPopup(sourceRatio / currentRatio);
        }
    }

    private void StretchPopup(float pStretchRatio)
    {
        // An exact match needs no resize.
        if(pStretchRatio == 1.0f)
        {
            return ;
        }

        mUITexture.width = (int)(pStretchRatio * mUITexture.width);
        if(photoBackground)
        {
            UIWidget widget = photoBackground.GetComponent<UIWidget>();
            // Background width is the new texture width plus the background's height margin over
            // the texture.
            widget.width = mUITexture.width + (widget.height - mUITexture.height);
        }
    }
    #endregion
}
