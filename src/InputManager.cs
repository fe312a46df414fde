using UnityEngine;
using System;

/// <summary>
/// Turns touches into world positions raised through OnTap. While paused, every touch is ignored.
/// </summary>
public class InputManager : MonoSingleton<InputManager> {

	#region properties
	public Camera mainCamera;
	public Camera uiCamera;
	public LayerMask uiLayer;

	public Collider tapCollider;

	public event Action<Vector3> OnTap;

	public bool IsAutoTapEnabled { get; set; }
	public float autoTapCooldown = 0.02f;

	float previousAutoTapTime;

	bool isAutoTapStarted;
	bool isPaused;

	#endregion

	#region functions 
	#region MonoSingleton
	protected override void init() {
		base.init();

		IsAutoTapEnabled = false;
	}
	#endregion

	void Start() {
		MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
		MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;
	}

	void GameManagerGameResumedHandler() {
		isPaused = false;
	}

	void GameManagerGamePausedHandler() {
		isPaused = true;
	}

	void Update() {
		if(isPaused) {
			return;
		}

		if(!IsAutoTapEnabled) {
			if(isAutoTapStarted) {
				isAutoTapStarted = false;
			}

			// In normal mode every touch that began this frame taps once, so several fingers can
			// tap together.
			if(Input.touchCount > 0) {
				for(int iter = 0; iter < Input.touches.Length; iter++) {
					Touch touchEvent = Input.touches[iter];
					if(touchEvent.phase == TouchPhase.Began) {
						CheckTap(new Vector3(touchEvent.position.x, touchEvent.position.y, 0));
					}
				}
			}
		} else {
			// A single finger starting sets the last tap time one cooldown back when the cooldown
			// has passed, so the first auto tap fires this same frame.
			if(Input.touchCount == 1) {
				if(Input.touches[0].phase == TouchPhase.Began) {
					MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.TapperCrab);
					if(previousAutoTapTime + autoTapCooldown <= Time.time) {
						previousAutoTapTime = Time.time - autoTapCooldown;
					}
					isAutoTapStarted = true;
				} else if(Input.touches[0].phase == TouchPhase.Ended) {
					MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.TapperCrab);
					isAutoTapStarted = false;
				}
			}

			// The tapper effect follows the first finger every frame.
			if(Input.touchCount > 0) {
				Vector2 touchPosition = Input.touches[0].position;
				Vector3 worldTapPosition = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0));
				// Depth is taken from the tap collider so the tap lies in its plane.
				worldTapPosition.z = tapCollider.transform.position.z;
				MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.TapperCrab).transform.position = worldTapPosition;
			}

			// autoTapCooldown must be above zero, or the loop below never ends. The loop makes up
			// every interval missed since the last frame. For example, a cooldown of 0.02 with
			// 0.05 s elapsed fires 2 taps and carries 0.01 over.
			if(previousAutoTapTime + autoTapCooldown <= Time.time) {
				// A second finger keeps auto-tap running. A single finger does only while it isn't
				// ending or canceled.
				if(Input.touchCount > 1 || (Input.touchCount == 1 && Input.touches[0].phase != TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled)) {
					if(!isAutoTapStarted) {
						MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.TapperCrab);
						if(previousAutoTapTime + autoTapCooldown <= Time.time) {
							previousAutoTapTime = Time.time - autoTapCooldown;
						}
						isAutoTapStarted = true;
					}
					while(previousAutoTapTime + autoTapCooldown <= Time.time) {
						Vector2 touchPosition = Input.touches[0].position;

						Vector3 worldTapPosition = mainCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 0));
						worldTapPosition.z = tapCollider.transform.position.z;

						Vector3 uiTapPosition = uiCamera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, 50));

						MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SpecialPowerUp_AutoTap, uiTapPosition);

						MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
						if(OnTap != null) {
							OnTap(worldTapPosition);
						}

						previousAutoTapTime += autoTapCooldown;
					}
				}
			}
		}
	}

	/// <summary>
	/// Touches over the UI layer within 1000 units are swallowed. Otherwise only a hit on
	/// tapCollider counts, and OnTap gets the hit point. Auto taps skip this check.
	/// </summary>
	void CheckTap(Vector3 tapPosition) {
		Ray uiRay = uiCamera.ScreenPointToRay(tapPosition);
		if(Physics.Raycast(uiRay, 1000.0f, uiLayer)) {
			return;
		}

		Ray ray = mainCamera.ScreenPointToRay(tapPosition);
		RaycastHit contactPoint;
		if(tapCollider.Raycast(ray, out contactPoint, 1000.0f)) {
			if(contactPoint.collider == tapCollider) {
				Vector3 ClickPosition = contactPoint.point;
				MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);

				if(OnTap != null) {
					OnTap(ClickPosition);
				}
			}
		}
	}
	#endregion
}
