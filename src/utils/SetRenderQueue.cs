/*
 * On start, and again whenever a value is edited in the inspector, writes queue into the
 * renderer's shared material. Every renderer using that material gets the new order.
 */
using UnityEngine;


namespace meldenex.utils
{
	[AddComponentMenu("Effects/SetRenderQueue")]
	[RequireComponent(typeof(Renderer))]
	public class SetRenderQueue : MonoBehaviour
	{
		[Tooltip("Background=1000, Geometry=2000, AlphaTest=2450, Transparent=3000, Overlay=4000")]
		public int
			queue = 1;

		void Start()
		{
			Renderer r = GetComponent<Renderer>();
			if (r == null || r.sharedMaterial == null)
				return;
			r.sharedMaterial.renderQueue = queue;
		}

		void OnValidate()
		{
			Start();
		}
	}
}
