/*
 * Keeps the main orthographic camera on the local player. Each LateUpdate it moves to the x,y from
 * World.myself.GetCameraView and eases the orthographic size toward that view's z; the first frame
 * after the scene loads snaps the size instead. The camera object hides itself while a full-screen
 * UI is open, listening for the open and close events from Start until OnDestroy. Instance is set
 * only in Start, so other code sees null before then.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
	public class MainCamera : MonoBehaviour {
		public static MainCamera Instance;
		public Camera mainCamera;
		public Vector3 traceTargetPos = Vector3.one;
		public float m_distance = 3.5f;
		
		/// <summary>
		/// Inspector defaults, replaced only when the scene manager has a tile map.
		/// </summary>
		public float minMapX = 0.6f;
		public float maxMapX = 5.0f;
		public float minMapY = 1.0f;
		public float maxMapY = 2.3f;
		
		private int slowChangeSizeState = 0;
		private float slowChangeSizeSpeed = 0f;
		private float slowChangeTargetSize = 0f;
		
		private bool firstUpdate = true;
		void Start() {
			Instance = this;
			mainCamera = GetComponent<Camera>();
			UpdateMapBound();		
			// The configured distance overrides the inspector value and becomes the starting
			// orthographic size.
			m_distance = World.cfg.cameraDistance;
			
			mainCamera.orthographicSize = m_distance;
            EventDispatcher.AddEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
            EventDispatcher.AddEventListener(UIEvent.CloseFullUI, EventCloseFullUI);
            // Covers a full-screen UI that opened before this camera started, whose open event was
            // missed.
            if (ViewManager.IsOpenFullUI())
            {
                EventOpenFullUI();
            }
		}
        void OnDestroy()
        {
            EventDispatcher.RemoveEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
            EventDispatcher.RemoveEventListener(UIEvent.CloseFullUI, EventCloseFullUI);
        }
        private void EventOpenFullUI()
        {
            gameObject.SetActive(false);
        }
        private void EventCloseFullUI()
        {
            gameObject.SetActive(true);
        }

		public void UpdateMapBound() {
			if(SceneManager.Instance.tmap != null) {
				minMapX = SceneManager.Instance.tmap.minMapX;
				maxMapX = SceneManager.Instance.tmap.maxMapX;
				minMapY = SceneManager.Instance.tmap.minMapY;
				maxMapY = SceneManager.Instance.tmap.maxMapY;
			}
		}
		
		void LateUpdate () {
			if(transform == null) {
				return;
			}
			// Nothing moves before the scene is loaded, so firstUpdate stays true until the first
			// loaded frame.
			if(!SceneManager.Instance.IsSceneLoaded) {
				return;
			}
			Vector3 center = World.myself.GetCameraView();
			// Keeps the camera's own z; only x and y follow the player.
			transform.position = new Vector3(center.x, center.y, transform.position.z);
			slowChangeTargetSize = center.z;
			if (firstUpdate) {
				firstUpdate = false;
				mainCamera.orthographicSize = slowChangeTargetSize;
			}
			else {
				updateSize();
				slowUpdateSize();	
			}
		}
		
		public void updateSize() {
			if(slowChangeTargetSize != mainCamera.orthographicSize) {
				// For example, size 10 heading for 14 eases at 8 per second. Because updateSize
				// runs every frame, the speed is recomputed from the shrinking gap, so the zoom
				// slows as it nears the target.
				slowChangeSizeSpeed = (slowChangeTargetSize - mainCamera.orthographicSize) * 2;
				slowChangeSizeState = slowChangeSizeSpeed > 0 ? 1 : -1;
			}
			else {
				slowChangeSizeState = 0;
			}
		}
		private void slowUpdateSize() {
			if(slowChangeSizeState != 0) {
				mainCamera.orthographicSize += slowChangeSizeSpeed * Time.deltaTime;
				if(slowChangeSizeState > 0 && mainCamera.orthographicSize >= slowChangeTargetSize) {
					mainCamera.orthographicSize = slowChangeTargetSize;
					slowChangeSizeState = 0;
				}
				else if(slowChangeSizeState < 0 && mainCamera.orthographicSize <= slowChangeTargetSize) {
					mainCamera.orthographicSize = slowChangeTargetSize;
					slowChangeSizeState = 0;
				}
			}
		}
	}
	
}
