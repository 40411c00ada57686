/*
 * Cross-fades an ad image on a two-texture material. At start it picks the material and switches
 * it to the two-layer shader. While enabled, it registers its fade coroutine as the ad
 * controller's display callback. Each call puts the new texture in the empty slot, animates the
 * mix ratio over one second, then clears the old slot.
 */
using System.Collections;
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
    [AddComponentMenu("RenreRia/Embedded Advertising/Ad Fade Display")]
    public class TallenorAdFadeDisplay : MonoBehaviour
    {
        public Material adMaterial;

        void Start()
        {
            if (adMaterial == null)
            {
                // Renderer.material returns a per-object material instance, so the shader and
                // texture changes below affect only this object. Without a renderer, the widget's
                // material is used.
                if (GetComponent<Renderer>() != null)
                {
                    adMaterial = GetComponent<Renderer>().material;
                }
                else
                {
                    adMaterial = GetComponent<UIWidget>().material;
                }
            }

            if (adMaterial != null)
            {
                Shader correctShader = Shader.Find("CUSTOM/Unlit/Texture (2 Layer)");
                if (correctShader != null && adMaterial.shader != correctShader)
                {
                    adMaterial.shader = correctShader;
                }
            }
        }

        void OnEnable()
        {
            // OnDisable clears this again, so the controller only has a callback while this
            // component is active.
            TallenorAdController.DisplayAdCoroutneFunc = new TallenorAdController.ImageDisplayCoroutneFunc(DisplayImage);
        }

        void OnDisable()
        {
            TallenorAdController.DisplayAdCoroutneFunc = null;
        }

        ////
        /// 渐变显示商店的icon
        /// 
        /// <param name="pNewTexture"></param>
        /// <returns></returns>
        private IEnumerator DisplayImage(Texture2D pNewTexture)
        {
            if ((adMaterial != null) && adMaterial.HasProperty("_MixRatio") &&
                adMaterial.HasProperty("_MainTex") && adMaterial.HasProperty("_SecondTex"))
            {
                // An empty main slot decides the direction. Because the last step clears the old
                // slot, calls alternate: the first puts the texture in _MainTex and moves the
                // ratio from 1 to 0, and the next uses _SecondTex and moves it from 0 to 1.
                bool isMain = adMaterial.GetTexture("_MainTex") == null;

                float from;
                string toTexKey;
                string fromTexKey;

                if (isMain)
                {
                    from = 1.0f;
                    toTexKey = "_MainTex";
                    fromTexKey = "_SecondTex";
                }
                else
                {
                    from = 0.0f;
                    toTexKey = "_SecondTex";
                    fromTexKey = "_MainTex";
                }
                float to = 1.0f - from;

                adMaterial.SetFloat("_MixRatio", from);
                adMaterial.SetTexture(toTexKey, pNewTexture);

                var factor = 0.0f;
                var duration = 1f;
                while (factor < duration)
                {
                    yield return new WaitForEndOfFrame();
                    factor += Time.deltaTime;
                    var next = Mathf.SmoothStep(from, to, factor / duration);
                    adMaterial.SetFloat("_MixRatio", next);
                }

                // The loop exits with factor past one second, so the exact end value is set here.
                adMaterial.SetFloat("_MixRatio", to);
                adMaterial.SetTexture(fromTexKey, null);
            }
        }
    }
}
