// Stand-in for DOTween (DG.Tweening), not the real library: DOScale and OnComplete only, advanced
// by Time.deltaTime in the stand-in engine's frame loop.
using System;
using StandIn;
using UnityEngine;

namespace DG.Tweening {
	public class Tweener {
		private readonly Transform target;
		private readonly Vector3 end;
		private readonly float duration;
		private Vector3 start;
		private float elapsed = -1f;
		private Action onComplete;

		internal Tweener(Transform target, Vector3 end, float duration) {
			this.target = target;
			this.end = end;
			this.duration = duration;
			Host.tick += Step;
		}

		public Tweener OnComplete(Action action) {
			onComplete = action;
			return this;
		}

		private void Step() {
			if (elapsed < 0f) {
				// The tween starts from the value that the target has at its first step.
				start = target.localScale;
				elapsed = 0f;
			}
			elapsed += Time.deltaTime;
			float t = Math.Min(1f, elapsed / duration);
			target.localScale = start + (end - start) * t;
			if (t >= 1f) {
				Host.tick -= Step;
				onComplete?.Invoke();
			}
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) => new Tweener(target, endValue, duration);
	}
}
