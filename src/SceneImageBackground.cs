/*
 * Binds a UITexture to an asset reference held in a linked-list node and fills the texture once
 * the asset is downloaded. Loading runs as a coroutine hosted on the photo background controller.
 * Each applied texture is taken with UseAsset or UseTexture and given back with UnuseAsset or
 * UnuseTexture in CleanBackground. The mIsCleaned flag stops a pending load from applying a
 * texture after cleanup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;

internal class SceneImageBackground {

    UITexture mUiBackground;
    LinkedListNode<TallenorAssetRefData> mLinkedAssetDataNode;
    /// <summary>
    /// CleanBackground sets this so a load still waiting for its download leaves the texture empty,
    /// and SwitchLinkedAssetDataNode resets it for the new node.
    /// </summary>
    bool mIsCleaned = false;
    GamePhotoSceneBgController mPhotoBgController;


    public SceneImageBackground(
      GamePhotoSceneBgController pPhotoBgController,
      UITexture pUiBackground,
      LinkedListNode<TallenorAssetRefData> pLinkedAssetDataNode)
    {
        mUiBackground = pUiBackground;
        mLinkedAssetDataNode = pLinkedAssetDataNode;
        mIsCleaned = false;
        mPhotoBgController = pPhotoBgController;

        mPhotoBgController.StartCoroutine(LoadBackgroundTexture());
    }

    public void CleanBackground()
    {
        // An empty texture means no Use call is outstanding, so nothing is released, but the flag
        // is still set to cancel a pending load.
        if (mUiBackground.mainTexture == null) {
            mIsCleaned = true;
            return;
        }

        mUiBackground.mainTexture = null;
        TallenorAssetRefData lTallenorAssetRefData = mLinkedAssetDataNode.Value;
        if (lTallenorAssetRefData != null) {
            if (lTallenorAssetRefData is TallenorAssetBundleAssetRefData<Texture2D>) {
                TallenorAssetBundleAssetRefData<Texture2D> lTallenorAssetBundleAssetRefData = (TallenorAssetBundleAssetRefData<Texture2D>)lTallenorAssetRefData;
                lTallenorAssetBundleAssetRefData.UnuseAsset();
            } else if (lTallenorAssetRefData is TallenorTextureRefData) {
                TallenorTextureRefData lTallenorTextureRefData = (TallenorTextureRefData)lTallenorAssetRefData;
                lTallenorTextureRefData.UnuseTexture();
            }

            // Called on the reference whether or not it matched either known type.
            lTallenorAssetRefData.CleanAllUnusedDatas();
        }

        mIsCleaned = true;
    }

    public UITexture UiBackground
    {
        get {
            return mUiBackground;
        }
    }

    public LinkedListNode<TallenorAssetRefData> LinkedAssetDataNode
    {
        get {
            return mLinkedAssetDataNode;
        }
    }

    public bool BackgroundIsUpdated
    {
        get {
            return (mUiBackground.mainTexture != null);
        }
    }

    public void SwitchLinkedAssetDataNode(LinkedListNode<TallenorAssetRefData> pAssetDataNode)
    {
        if (pAssetDataNode == mLinkedAssetDataNode) {
            return;
        }

        CleanBackground();
        // Cleared after cleanup so the load started for the new node is allowed to apply its
        // texture.
        mIsCleaned = false;

        mLinkedAssetDataNode = pAssetDataNode;
        mPhotoBgController.StartCoroutine(LoadBackgroundTexture());
    }

    IEnumerator LoadBackgroundTexture()
    {
        if (mLinkedAssetDataNode != null) {
            TallenorAssetRefData lTallenorAssetRefData = mLinkedAssetDataNode.Value;
            if (lTallenorAssetRefData != null) {
                // Checks the download state once per frame; a reference that never finishes
                // downloading keeps this coroutine alive.
                while(!lTallenorAssetRefData.IsDownloaded) {
                    yield return new WaitForEndOfFrame();
                }

                // Skips applying if the background was cleaned meanwhile or already holds a
                // texture, so no second Use is taken over an applied one.
                if (!mIsCleaned && mUiBackground.mainTexture == null) {
                    UpdateBackgroundTexture();
                }

                // Asset cleanup is requested after every completed download, whether or not the
                // texture was applied.
                GameMainController.SharedController.RequestCleanAssets();
            }
        }
    }

    void UpdateBackgroundTexture()
    {
        Texture2D lBackgroundTexture = null;
        // Only texture asset-bundle references and plain texture references are handled; any other
        // type leaves the background empty.
        if (mLinkedAssetDataNode.Value is TallenorAssetBundleAssetRefData<Texture2D>) {
            TallenorAssetBundleAssetRefData<Texture2D> lTallenorAssetBundleAssetRefData = (TallenorAssetBundleAssetRefData<Texture2D>)mLinkedAssetDataNode.Value;
            lBackgroundTexture = lTallenorAssetBundleAssetRefData.UseAsset();

        } else if (mLinkedAssetDataNode.Value is TallenorTextureRefData) {
            TallenorTextureRefData lTallenorTextureRefData = (TallenorTextureRefData)mLinkedAssetDataNode.Value;
            lBackgroundTexture = lTallenorTextureRefData.UseTexture();
        }
            

        if ((lBackgroundTexture != null) && (mUiBackground != null)) {
            mUiBackground.mainTexture = lBackgroundTexture;
            mUiBackground.name = lBackgroundTexture.name;
            TallenorGlobalDefs.NormalizeUITextureUVRect(mUiBackground, false);
        }
    }
}
