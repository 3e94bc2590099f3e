/*
 * Drives the on-screen head of one EntityBoll. It places the transform from positions passed in,
 * eases the arrow's rotation and the head's scale toward their targets, and fades the head, the
 * name and the reborn effect according to visibility and protection. InitNode must run first:
 * until it sets bodyInited, MoveByCheck, KickBack, updateArrow and Update do nothing. updateArrow
 * and updateScale only compute a per-second speed toward a new target; Update then steps lastFace
 * and currScale by that speed times Time.deltaTime and snaps to the target once it is reached.
 * Each scale step also resizes the arrow, the reborn effect, snake.nowRadius and the name board.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
	public class BollController : MonoBehaviour {
		public EntityBoll snake;
		public bool isLeave = false;
		
		protected Transform head;
		private SpriteRenderer headRenderer;
		private CircleCollider2D headCollider;
		
		/// <summary>
		/// Target facing in degrees; lastFace trails it and is the angle the arrow actually shows.
		/// </summary>
		public float destFace = 0;
		public float lastFace;
				
		protected float currScale = 0;
		protected bool bodyInited = false;

		protected Vector3 checkPos;

		/// <summary>
		/// Degrees per second toward slowTargetFace; zero means the arrow is at rest.
		/// </summary>
		private float slowFaceSpeed = 0f;
		private float slowTargetFace = 0f;
		
		private float currAlpha;
		private float autoAdd;
		
		private bool effectInit = false;
		private SpriteRenderer effectRenderer;
		private Color effectColor;
		
		/// <summary>
		/// +1 while growing, -1 while shrinking, 0 when idle; it tells slowUpdateScale which side
		/// of the target to snap on.
		/// </summary>
		private int slowChangeSizeState = 0;
		private float slowChangeSizeSpeed = 0f;
		private float slowChangeTargetSize = 0f;
		
		private float fitBollSize = 0f;
		private float hideSize = 0f;
		
		void Awake() {
			// Expects a child object named "head"; without it, head is null and GetComponent
			// fails.
			head = transform.FindChild("head");
			headRenderer = head.GetComponent<SpriteRenderer>();
		}
		
		/// <summary>
		/// Copies face, scale and position from the entity and applies the scale at once through
		/// fastUpdateScale, so a new node does not grow in from zero. updateArrow then starts
		/// easing from lastFace, which begins at 0, toward destFace.
		/// </summary>
		public virtual void InitNode() {
			destFace = snake.face;		
			currScale = snake.scale;
			transform.position = new Vector3(snake.X, snake.Y, snake.Z);
			bodyInited = true;
			
			UpdateVisible();
			
			fastUpdateScale();
			updateArrow();
		}

		/// <summary>
		/// Only checkPos and dface are used: the position snaps with z forced to 0, while the
		/// facing eases through updateArrow.
		/// </summary>
		public void MoveByCheck(Vector2 checkPos, Vector2 currPos, int cface, int dface, MOVE_MODE ucMode, float speed) {
			if(!bodyInited || isLeave || snake == null) {
				return;
			}
			transform.position = new Vector3(checkPos.x, checkPos.y, 0f);
			
			destFace = dface;
			updateArrow();
		}
		
		void Update() {
			if(!bodyInited || isLeave || snake == null) {
				return;
			}
			// The effect is added or removed only when isProtect disagrees with addEffect, so it
			// is not re-added every frame. Clearing effectInit means initRebornEffect must run
			// again before a new effect pulses.
			if(snake.isProtect) {
				if(!snake.addEffect) {
					snake.AddEffect(EffectResourse.EFFECT_REBORN);
				}
			}
			else {
				if(snake.addEffect) {
					snake.RemoveEffect(EffectResourse.EFFECT_REBORN);
					effectInit = false;
				}
			}
			UpdateVisible();
			slowUpdateScale();
			slowUpdateArrow();
			updateRebornEffect();
			updateNameScale();
		}
		
		/// <summary>
		/// An invisible snake owned by the local player stays half-transparent so its owner can
		/// still see it; anyone else's becomes fully transparent. Leaving invisibility restores
		/// alpha 1, and only the head's alpha is checked to decide whether that is needed.
		/// </summary>
		private void UpdateVisible() {
			if(snake.isInVisible) {
				if(snake.ownerId == World.myself.id) {
					snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r, snake.headSpriteRenderer.color.g, snake.headSpriteRenderer.color.b, 0.5f);
					
					snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r, snake.nameRenderer.material.color.g, snake.nameRenderer.material.color.b, 0.5f);
				}
				else {
					snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r, snake.headSpriteRenderer.color.g, snake.headSpriteRenderer.color.b, 0f);
					
					snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r, snake.nameRenderer.material.color.g, snake.nameRenderer.material.color.b, 0f);
				}
			}
			else {
				if(snake.headSpriteRenderer.color.a != 1f) {
					snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r, snake.headSpriteRenderer.color.g, snake.headSpriteRenderer.color.b, 1f);
					
					snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r, snake.nameRenderer.material.color.g, snake.nameRenderer.material.color.b, 1f);
				}
			}	
		}
		
		/// <summary>
		/// Unlike MoveByCheck, this keeps the entity's own Z when placing the head.
		/// </summary>
		public void KickBack(float posX, float posY, int dir) {
			if(!bodyInited || isLeave || snake == null) {
				return;
			}
			destFace = dir;

			transform.position = new Vector3(posX, posY, snake.Z);
			updateArrow();
		}
		
		public void updateArrow() {
			if(!bodyInited  || isLeave || snake == null || snake.arrow == null) {
				return;
			}
			// Brings lastFace into 0..360 for values from -360 upward; for example, -30 becomes
			// 330.
			lastFace = (lastFace + 360) % 360;

			slowTargetFace = (destFace % 360);
			if(slowTargetFace != lastFace) {
				// Takes the short way round. With lastFace 350 and a target of 10, the gap of 340
				// exceeds 180, so lastFace becomes -10 and the speed is (10 - -10) * 5 = 100
				// degrees per second.
				if(Mathf.Abs(slowTargetFace - lastFace) > 180) {
					if(slowTargetFace > lastFace) {
						slowTargetFace -= 360;
					}
					else if(lastFace > slowTargetFace) {
						lastFace -= 360;
					}
				}
				// The speed is five times the gap and is fixed at this call, so any turn takes
				// about 0.2 s whatever its size.
				slowFaceSpeed = (slowTargetFace - lastFace) * 5f;
			}
			else {
				slowFaceSpeed = 0f;
			}
		}
		private void slowUpdateArrow() {
			if(snake.arrow == null) {
				return;
			}
			if(slowFaceSpeed != 0) {
				lastFace += slowFaceSpeed * Time.deltaTime;
				// On overshoot the angle snaps to the target and stops; the rotation is written
				// only while the arrow is moving.
				if(slowFaceSpeed > 0 && lastFace >= slowTargetFace) {
					lastFace = slowTargetFace;
					slowFaceSpeed = 0f;
				}
				else if(slowFaceSpeed < 0 && lastFace <= slowTargetFace) {
					lastFace = slowTargetFace;
					slowFaceSpeed = 0f;
				}
				snake.arrow.transform.localRotation = Quaternion.Euler(0, 0, lastFace);
			}
		}

		/// <summary>
		/// Caches the effect's renderer and its starting colour; the pulse keeps that RGB and
		/// varies only alpha. Until this runs, updateRebornEffect stays idle.
		/// </summary>
		public void initRebornEffect() {
			effectInit = true;
			effectRenderer = snake.rebornEffect.GetComponent<SpriteRenderer>();
			effectColor = effectRenderer.color;
			autoAdd = 0;
		}
		private void updateRebornEffect() {
			if(!snake.addEffect || snake.rebornEffect == null || !effectInit) {
				return;
			}
			if(snake.isInVisible) {
				effectRenderer.color = new Color(effectColor.r, effectColor.g, effectColor.b, 0f);
			}
			else {
				// Alpha pulses between 0.2 and 0.7. Because autoAdd advances 0.1 per frame, not
				// per second, the pulse rate follows the frame rate.
				currAlpha = Mathf.Abs(Mathf.Cos(autoAdd)) * 0.5f + 0.2f;
				autoAdd += 0.1f;
				effectRenderer.color = new Color(effectColor.r, effectColor.g, effectColor.b, currAlpha);
			}
		}
		
		public void updateScale() {
			slowChangeTargetSize = snake.scale;
			if(slowChangeTargetSize != currScale) {
				// For example, currScale 1 and a target of 2 give 2 units per second, so the
				// target is reached in 0.5 s; any size change takes about half a second.
				slowChangeSizeSpeed = (slowChangeTargetSize - currScale) * 2;
				slowChangeSizeState = slowChangeSizeSpeed > 0 ? 1 : -1;
			}
			else {
				slowChangeSizeState = 0;
			}
		}
		
		private void slowUpdateScale() {
			if(slowChangeSizeState != 0) {
				currScale += slowChangeSizeSpeed * Time.deltaTime;
				if(slowChangeSizeState > 0 && currScale >= slowChangeTargetSize) {
					currScale = slowChangeTargetSize;
					slowChangeSizeState = 0;
				}
				else if(slowChangeSizeState < 0 && currScale <= slowChangeTargetSize) {
					currScale = slowChangeTargetSize;
					slowChangeSizeState = 0;
				}
				if(snake.arrow != null) {
					snake.arrow.transform.localScale = new Vector3(currScale, currScale, currScale);
				}
				if(snake.rebornEffect) {
					// The reborn effect is drawn 3.8 times the head scale so that it surrounds the
					// head.
					snake.rebornEffect.transform.localScale = Vector3.one * currScale * 3.8f;
				}
				
				snake.head.localScale = new Vector3(currScale, currScale, currScale);
				// nowRadius follows the displayed scale, so it lags behind snake.scale while the
				// scale is easing.
				snake.nowRadius = currScale * snake.cfg.radius;
				
				updateNameScale();
			}
		}
		
		private void fastUpdateScale() {
			slowChangeSizeState = 0;
			snake.head.localScale = new Vector3(currScale, currScale, currScale);
			if(snake.arrow != null) {
				snake.arrow.transform.localScale = new Vector3(currScale, currScale, currScale);
			}
			if(snake.rebornEffect) {
				snake.rebornEffect.transform.localScale = Vector3.one * currScale * 3.8f;
			}
			snake.nowRadius = currScale * snake.cfg.radius;
			updateNameScale();
		}
		
		public void updateNameScale() {
			if(MainCamera.Instance == null) {
				return;
			}
			// The size is a quarter of log base 3 of weight, capped at 2, in BOX_WIDTH units.
			// Weight 81 gives log 4, so 1 * BOX_WIDTH; weight 1 gives 0, which hides the name at
			// any non-negative camera size.
			fitBollSize = Mathf.Min(Mathf.Log(snake.weight, 3) / 4, 2) * World.BOX_WIDTH;
            hideSize = MainCamera.Instance.mainCamera.orthographicSize / 30.0f;
			// The name shows only while that size exceeds the orthographic size / 30, so zooming
			// out hides the names of small snakes. The board sits nowRadius above the head's
			// centre in local space.
			if(hideSize < fitBollSize) {
				snake.nameBoard.localScale = Vector3.one * fitBollSize/5.1f;
				snake.nameBoard.localPosition = new Vector3(0, snake.nowRadius, 0);
				snake.nameBoard.gameObject.SetActive(true);
			}
			else {
				snake.nameBoard.gameObject.SetActive(false);
			}
		}
		
	}
	
}
