// Stand-in for the Spine runtime (spine-unity 3.x: Spine, Spine.Unity): skeleton assets, the renderer/animator components and bone transforms.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Atlas
    {
        public void Dispose() { }
    }
}

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        private Atlas atlas;

        public Atlas GetAtlas()
        {
            if (atlas == null) atlas = new Atlas();
            return atlas;
        }

        public void Reset()
        {
            atlas = null;
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
    }

    // Draws nothing; keeps the data asset it was given.
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public virtual void Initialize(bool overwrite) { }
    }

    // The fighters' animation is driven by the Unity Animator; this component only carries the skeleton.
    public class SkeletonAnimator : SkeletonRenderer
    {
    }

    public class SkeletonUtility : MonoBehaviour
    {
        private readonly Dictionary<string, Transform> bones = new Dictionary<string, Transform>();

        // Returns a live Transform for the bone: a child object named after it, found or created.
        public Transform GetBoneTransform(string boneName)
        {
            Transform bone;
            if (bones.TryGetValue(boneName, out bone) && bone != null) return bone;
            bone = Find(transform, boneName);
            if (bone == null)
            {
                bone = new GameObject(boneName).transform;
                bone.SetParent(transform, false);
            }
            bones[boneName] = bone;
            return bone;
        }

        private static Transform Find(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name) return child;
                Transform found = Find(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
