// Stands in for spine-unity's components (Spine.Unity, 3.2-3.4): SkeletonRenderer holds the Skeleton,
// SkeletonAnimation adds the AnimationState and plays it on the frame clock (Time.deltaTime x timeScale).
// The skeleton data asset is missing, so each component has its own placeholder SkeletonData (see Spine.cs).
// Nothing is drawn; like the real component it brings a MeshRenderer, whose sortingOrder the game sets.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		// Made with the component (not copied by Instantiate: a copy gets its own), so it is ready from Awake.
		public Skeleton skeleton = new Skeleton(new SkeletonData());

		public Skeleton Skeleton { get { return skeleton; } }

		protected virtual void Awake()
		{
			if (GetComponents<MeshRenderer>().Length == 0) gameObject.AddComponent<MeshRenderer>();
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public AnimationState state;
		public float timeScale = 1f;

		public SkeletonAnimation()
		{
			state = new AnimationState(skeleton.data);
		}

		protected virtual void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
