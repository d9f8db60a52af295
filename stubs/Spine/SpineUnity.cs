// Stands in for spine-unity (Spine.Unity): SkeletonAnimation, SkeletonGraphic and the [SpineAnimation] attribute.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimationAttribute : Attribute
    {
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public float timeScale = 1;

        private readonly Skeleton skeleton = new Skeleton();
        private readonly Spine.AnimationState state = new Spine.AnimationState();

        public Skeleton Skeleton { get { return skeleton; } }
        public Spine.AnimationState AnimationState { get { return state; } }

        private void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>
    /// Draws nothing here; in spine-unity it renders a skeleton inside a UI canvas.
    /// </summary>
    public class SkeletonGraphic : Graphic
    {
    }
}
