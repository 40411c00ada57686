/*
 * Static helpers shared across the game: a music switch that the idle animation player reads,
 * child creation through NGUI, asset cleanup, angle wrapping, screen-to-world maths, and UI
 * texture cropping. Apart from Settings_MusicIsOn, the methods keep no state.
 */
using UnityEngine;
using System.Collections;

namespace RenreRia.GlobalCommon
{
	public class TallenorGlobalDefs
	{
		public static bool Settings_MusicIsOn = true;


		public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
		{
			return AddChild(pParent, null, pPrefab);
		}

		// NGUITools.AddChild: the copy sits under the parent at its origin, on the parent's layer;
		// a name without a prefab gives a new empty child there
		public static GameObject AddChild(GameObject pParent, string pName, GameObject pPrefab)
		{
			// With neither a prefab nor a name there is nothing to create, and the result is null.
			if (pPrefab == null && string.IsNullOrEmpty(pName))
				return null;

			GameObject tChild;
			if (pPrefab != null)
				tChild = NGUITools.AddChild(pParent, pPrefab);
			else
			{
				// Without a parent, the new object stays at the scene root. SetParent with false
				// keeps its identity local transform, so it sits at the parent's origin.
				tChild = new GameObject();
				if (pParent != null)
				{
					tChild.transform.SetParent(pParent.transform, false);
					tChild.layer = pParent.layer;
				}
			}
			// A name also renames a prefab copy, replacing its default name.
			if (!string.IsNullOrEmpty(pName))
				tChild.name = pName;

			return tChild;
		}

		public static T FindInParents<T>(GameObject pObject) where T : Component
		{
			return NGUITools.FindInParents<T>(pObject);
		}

		/// <summary>
		/// Run this with StartCoroutine: yielding the AsyncOperation waits until unloading has
		/// finished, and GC.Collect runs after that.
		/// </summary>
		public static IEnumerator CleanUnusedAssets()
		{
			yield return Resources.UnloadUnusedAssets();

			System.GC.Collect();
		}

		public static float WrapAngle(float pAngle)
		{
			// The % operator keeps the sign, and the result lands in (-180, 180]. For example, 540
			// becomes 180 and stays, -190 becomes 170, and -180 becomes 180.
			pAngle %= 360f;
			if (pAngle > 180f)
				pAngle -= 360f;
			else if (pAngle <= -180f)
				pAngle += 360f;

			return pAngle;
		}

		// the point under a screen position on the plane z = pWorldZ
		public static Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pWorldZ)
		{
			Ray tRay = pCamera.ScreenPointToRay(pScreenPos);

			// Solves origin.z + t * direction.z = pWorldZ for t. A ray parallel to the plane has
			// direction.z of 0, which gives infinite or NaN coordinates.
			return tRay.origin + tRay.direction * ((pWorldZ - tRay.origin.z) / tRay.direction.z);
		}

		public static Vector3 GetWorldPosFromViewport(Camera pCamera, Vector3 pViewportPos, float pWorldZ)
		{
			// Viewport coordinates from 0 to 1 are scaled to pixels. The viewport z is ignored in
			// favour of pWorldZ.
			return GetWorldPos(pCamera, new Vector2(pViewportPos.x * pCamera.pixelWidth, pViewportPos.y * pCamera.pixelHeight), pWorldZ);
		}

		public static GameObject PickObject(Camera pCamera, Vector2 pScreenPos, int pLayerMask)
		{
			RaycastHit tHit;
			// Only colliders on the layers in pLayerMask are hit. The nearest hit's object is
			// returned, or null when nothing is hit.
			if (Physics.Raycast(pCamera.ScreenPointToRay(pScreenPos), out tHit, Mathf.Infinity, pLayerMask))
				return tHit.collider.gameObject;

			return null;
		}

		// faces the camera at pDistance; a child of size 1 / pScaleRatio then covers the whole view
		public static void AdjustTransformToFillCameraViewArea(Transform pTrans, Camera pCamera, float pDistance, float pScaleRatio)
		{
			Transform tCameraTrans = pCamera.transform;
			Ray tCenterRay = pCamera.ScreenPointToRay(new Vector3(pCamera.pixelWidth * 0.5f, pCamera.pixelHeight * 0.5f, 0f));
			Ray tCornerRay = pCamera.ScreenPointToRay(new Vector3(pCamera.pixelWidth, pCamera.pixelHeight, 0f));

			Vector3 tCenter = tCenterRay.origin + tCenterRay.direction * pDistance;
			// Dividing by the cosine between the corner ray and the centre ray places the corner
			// on the same plane as the centre, pDistance along the view direction.
			Vector3 tCorner = tCornerRay.origin + tCornerRay.direction * (pDistance / Vector3.Dot(tCornerRay.direction, tCenterRay.direction));
			Vector3 tHalfDiagonal = tCorner - tCenter;

			pTrans.position = tCenter;
			pTrans.rotation = tCameraTrans.rotation;
			// The half diagonal projected on the camera axes gives the half width and half height.
			// For example, at distance 10 with a 60 degree vertical field of view, the half height
			// is about 5.77, so the y scale is about 11.55 times pScaleRatio.
			pTrans.localScale = new Vector3(Vector3.Dot(tHalfDiagonal, tCameraTrans.right) * 2f * pScaleRatio,
			                                Vector3.Dot(tHalfDiagonal, tCameraTrans.up) * 2f * pScaleRatio,
			                                1f);
		}

		// crops the texture to the widget's aspect: centred, or keeping its bottom edge
		public static void NormalizeUITextureUVRect(UITexture pUITexture, bool pKeepCenter = true)
		{
			if (pUITexture == null || pUITexture.mainTexture == null)
				return;

			Vector3 tScale = pUITexture.transform.lossyScale;
			// Lossy scale includes the parents' scale. Abs keeps mirrored widgets positive.
			float tWidgetWidth = Mathf.Abs(pUITexture.width * tScale.x);
			float tWidgetHeight = Mathf.Abs(pUITexture.height * tScale.y);
			Texture tTexture = pUITexture.mainTexture;
			if (tWidgetWidth <= 0f || tWidgetHeight <= 0f || tTexture.width <= 0 || tTexture.height <= 0)
				return;

			float tWidgetAspect = tWidgetWidth / tWidgetHeight;
			float tTextureAspect = (float)tTexture.width / tTexture.height;
			// A 200x100 texture in a square widget has aspect 2, which is above 1, so the width
			// taken is 0.5, starting at x 0.25: the middle half.
			if (tTextureAspect > tWidgetAspect)
			{
				float tWidth = tWidgetAspect / tTextureAspect;
				pUITexture.uvRect = new Rect((1f - tWidth) / 2f, 0f, tWidth, 1f);
			}
			else
			{
				// A 100x200 texture in a square widget takes height 0.5, starting at 0.25 when
				// centred or at 0 when the bottom edge is kept.
				float tHeight = tTextureAspect / tWidgetAspect;
				pUITexture.uvRect = new Rect(0f, pKeepCenter ? (1f - tHeight) / 2f : 0f, 1f, tHeight);
			}
		}
	}
}
