/*
 * Spins its object one degree about z each frame, so the speed follows the frame rate.
 */
using UnityEngine;

namespace Com.Core
{
	class ThornController : MonoBehaviour {
		private SpriteRenderer spriteRenderer;
		void Awake() {
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		private void Update() {
			transform.Rotate(0, 0, 1);
		}
	}

}
