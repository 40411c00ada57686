/*
 * Settings for one spa prop item, filled from XML by SpaPropModelKit, plus the painting objects
 * built from them. InitPaintKitData loads the paint mask and builds the brush, mask and pattern
 * once. InitPaintKit then pushes those objects and the item's layer, brush size and erase mode
 * onto a shared paint kit. DestoryPaintKit drops the kit and all three objects and resets the
 * loaded flag, so the next InitPaintKitData reloads them. InitPaintKitData must run before
 * InitPaintKit, which reads the brush's MaskWidth.
 */
using System;
using UnityEngine;
using RenreRia.MakeupSalon;

public class SpaItemPropModel {
    public string name;
    public string propPath;
    public OperateMode operateMode;
    public float brushSize;
    public string brushMask;
    public string paintMask;
    public bool eraseMode;
    public SpaCategoryPropModel mSpaCategoryPropModel;
    public int eraseLayer;
    public AtlasType atlasUI;
    public AtlasType atlasProp;
    public string textureUI;
    public string textureProp;
    public Vector3 texturePos;
    public Vector3 resPointPos;
    public string voice;
    public TallenorMakeupPaintKit PaintKit;
    public GameObject mInstance;
    public int layer;
    public int texLayer;
    public TallenorMakeupPattern.FillMode mFillMode;

    public TallenorMakeupBrush mTallenorMakeupBrush;
    public TallenorMakeupMask mTallenorMakeupMask;
    public TallenorMakeupPattern mTallenorMakeupPattern;

    public SpaItemPropModel() {
        mInstance = null;
        mSpaCategoryPropModel = null;
        PaintKit = null;
        hasInitPaintKitData = false;
    }

    public GameObject Instance{
        set {
            mInstance = value;
        }
        get {
            return mInstance;
        }
    }

    /// <summary>
    /// Keeps repeat InitPaintKitData calls from reloading textures until DestoryPaintKit clears it.
    /// </summary>
    private bool hasInitPaintKitData;
    public void InitPaintKitData()
    {
        // Returns early only when paintMask is null; an item without a paint mask builds nothing.
        if (paintMask == null) {
            return;
        }

        if (hasInitPaintKitData)
            return;

        // The same canvas texture feeds both the mask and the pattern.
        Texture2D tCanvas = Resources.Load(paintMask) as Texture2D;
        // Every item uses the same shared brush texture resource, loaded under the "brush/brush"
        // path.
        mTallenorMakeupBrush = new TallenorMakeupBrush(Resources.Load("brush/brush") as Texture2D);
        mTallenorMakeupMask = new TallenorMakeupMask(tCanvas);
        mTallenorMakeupPattern = new TallenorMakeupPattern(tCanvas, mFillMode);
        hasInitPaintKitData = true;
    }

    public void InitPaintKit(TallenorMakeupPaintKit pPaintKit) {
        if (pPaintKit != null)
        {
            // Sets the canvas layer before assigning brush, mask and pattern so that they apply to
            // this item's layer.
            pPaintKit.SetCurrentCanvasLayer(layer);
            //设定当前笔刷
            pPaintKit.CurrentBrush = mTallenorMakeupBrush;
            // brushSize scales the mask width: a 64-pixel mask with brushSize 0.5 gives a size of
            // 32.
            pPaintKit.CurrentBrush.Size = mTallenorMakeupBrush.MaskWidth * brushSize;
            //设定当前画布
            pPaintKit.CurrentPaintMask = mTallenorMakeupMask;
            //设定当前花纹
            pPaintKit.CurrentPattern = mTallenorMakeupPattern;
            //橡皮擦模式
            pPaintKit.IsEraseMode = eraseMode;

            // The kit is remembered so that DestoryPaintKit knows there is something to release.
            PaintKit = pPaintKit;
        }
    }

    public void DestoryPaintKit()
    {
        // Nothing is released unless a kit was attached through InitPaintKit.
        if (PaintKit != null)
        {
            PaintKit = null;
            mTallenorMakeupBrush = null;
            mTallenorMakeupMask = null;
            mTallenorMakeupPattern = null;
            // References are cleared before UnloadUnusedAssets, so the textures they held can be
            // unloaded.
            hasInitPaintKitData = false;

            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
