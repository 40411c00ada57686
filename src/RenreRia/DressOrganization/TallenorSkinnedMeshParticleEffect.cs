using UnityEngine;

namespace RenreRia.DressOrganization
{
	//sparkles over the dressed mesh it is put under (a share of its vertices); goes away when a not looped burst is done
	public class TallenorSkinnedMeshParticleEffect : MonoBehaviour
	{
		public bool isLooped;
		public float emitCountRatioMin = 0.1f;
		public float emitCountRatioMax = 0.2f;

		private ParticleSystem mParticleSystem;

		void Start()
		{
			mParticleSystem = GetComponent<ParticleSystem>();
			// set before Play; a not looped system ends, IsAlive turns false and Update destroys
			// the object
			mParticleSystem.loop = isLooped;
			mParticleSystem.Play();

			SkinnedMeshRenderer tRenderer = GetComponentInParent<SkinnedMeshRenderer>();
			if (tRenderer != null && tRenderer.sharedMesh != null)
			{
				// e.g. 2000 vertices and a ratio of 0.15 emit 300 particles at once; nothing is
				// emitted without a shared mesh
				mParticleSystem.Emit(Mathf.RoundToInt(tRenderer.sharedMesh.vertexCount * Random.Range(emitCountRatioMin, emitCountRatioMax)));
			}
		}

		void Update()
		{
			if (!mParticleSystem.IsAlive())
			{
				Destroy(gameObject);
			}
		}
	}
}
