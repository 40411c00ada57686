/*
 * Fills a store product popup with a preview texture and a title. Each setter lazily falls back to
 * the first matching child component when the field is not assigned in the Inspector.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/Popup StoreProduct - Content")]
public class GameUIPopupStoreProductContent : MonoBehaviour 
{
    public UITexture previewTexture;

    public UILabel titleLabel;
    #region Unity Function

    #endregion

    #region GameUIPopupStoreProductContent Implement
    public Texture ContentTexture
    {
        set
        {
            if (previewTexture == null)
            {
                previewTexture = GetComponentInChildren<UITexture>();
            }
            previewTexture.mainTexture = value;
            // Resizes the widget to the texture's native pixel size.
            previewTexture.MakePixelPerfect();
        }
    }

    public string ContentTitle
    {
        set
        {
            if (titleLabel == null)
            {
                titleLabel = GetComponentInChildren<UILabel>();
            }
            titleLabel.text = value;
        }
    }

    #endregion
}
