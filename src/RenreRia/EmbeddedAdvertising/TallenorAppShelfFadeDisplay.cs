/*
 * Cycles a corner icon through a fixed list of textures: fade out, swap, fade in, with a pause of
 * one to three seconds before and after each swap. It also starts the app shelf ad loading at
 * start. While enabled, it offers the same fade sequence to the icon controller as its display
 * callback.
 */
using UnityEngine;
using System.Collections;

namespace RenreRia.EmbeddedAdvertising
{
    [AddComponentMenu("RenreRia/Embedded Advertising/AppShelf Fade Display")]
    public class TallenorAppShelfFadeDisplay : MonoBehaviour
    {
        public UITexture mIconUITexture;

        public Texture2D[] GameIcons;

        private int _lastShownIconIndex = 0;

        private Texture2D _newTexture = null;

        void Start()
        {
            if (this.gameObject.name.Length > 1)
            {
                this.gameObject.SetActive(false);
                return;
            }
            if (mIconUITexture == null)
            {
                this.mIconUITexture = this.transform.GetComponent<UITexture>();
            }
            Debug.LogWarning("注 主页，右下角，开始循环播放");
            // The index address comes from the localization table under the "url_ad_index" key.
            TallenorAppShelfIconController.InitAd(Localization.Get("url_ad_index"));

            StartCoroutine(DisplayGameImage());
        }

        void Update()
        {
        }

        void OnEnable()
        {
            TallenorAppShelfIconController.DisplayAdCoroutneFunc = DisplayImage;
        }

        void OnDisable()
        {
            TallenorAppShelfIconController.DisplayAdCoroutneFunc = null;
        }


        ////
        /// 渐变显示商店的icon
        /// 
        /// <param name="pNewTexture"></param>
        /// <returns></returns>
        private IEnumerator DisplayImage(Texture2D pNewTexture)
        {
            if (mIconUITexture != null)
            {
                // If the texture is already shown, the whole sequence is skipped, both waits
                // included.
                if (mIconUITexture.mainTexture != null && mIconUITexture.mainTexture == pNewTexture)
                {
                    yield break;
                }

                yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
                yield return StartCoroutine(ChangColor(true));
                this.mIconUITexture.mainTexture = pNewTexture;
                yield return StartCoroutine(ChangColor(false));
                yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
            }
        }

        private IEnumerator DisplayGameImage()
        {
            // The icons are taken in round-robin order: with three icons the indexes go 0, 1, 2, 0
            // and so on.
            _newTexture = GameIcons[_lastShownIconIndex];
            _lastShownIconIndex++;
            if (_lastShownIconIndex >= GameIcons.Length)
            {
                _lastShownIconIndex = 0;
            }

            if (mIconUITexture != null)
            {
                // Returning here, or having no UITexture, ends the cycle, because the next round
                // is only started at the bottom.
                if (mIconUITexture.mainTexture != null && mIconUITexture.mainTexture == _newTexture)
                {
                    yield break;
                }

                yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
                yield return StartCoroutine(ChangColor(true));
                this.mIconUITexture.mainTexture = _newTexture;
                yield return StartCoroutine(ChangColor(false));

                yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));

                // The next round is started as a new coroutine, and the current one then finishes.
                StartCoroutine(DisplayGameImage());
            }
        }

        private IEnumerator ChangColor(bool pIsClear)
        {
            // Each fade adds a new tween component and destroys it after its 0.25 seconds.
            // Clearing takes alpha from 1 to 0, and restoring takes it from 0 to 1.
            var t = this.gameObject.AddComponent<TweenColor>();
            if (pIsClear)
            {
                t.duration = 0.25f;
                t.from = new Color(1, 1, 1, 1);
                t.to = new Color(1, 1, 1, 0);
                t.Play(true);
            }
            else
            {
                t.duration = 0.25f;
                t.from = new Color(1, 1, 1, 0);
                t.to = new Color(1, 1, 1, 1);
                t.Play(true);
            }

            yield return new WaitForSeconds(0.25f);
            Destroy(t);
        }
    }
}
