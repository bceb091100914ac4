/*
 * Turns a pointer drag into a throw target. On press it records the world start point and shows
 * the reticle at the throw origin; while dragging it offsets the reticle by the scaled drag and
 * checks whether it lies over a target center; on release it throws if the reticle moved far
 * enough. aimEnabled gates all input and is switched by notification handlers: knife hit, game
 * start and second-chance accept enable it, while game over, level up and second chance disable it
 * and hide the reticle. A successful throw disables aiming until one of the enabling notifications
 * arrives.
 */
using JalroTra;
using DG.Tweening;
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives
{
	public class AimController : MonoBehaviour
	{
		#region editor fields
		[SerializeField] private Transform reticleTranform;
		[SerializeField] private float sensitivity;
		[SerializeField] private float minThrowDistance;
		[SerializeField] private Transform throwPosTransform;
		[SerializeField] private LayerMask targetLayerMask;
		#endregion

		#region private fields
		private AudioManager audioManager;
		private ThrowManager throwManager;
		private Transform reticleRingTransform;
		private Transform reticleDotTransform;
		private bool aimEnabled;
		private Vector3 startPos;
		private bool isDragging;
		private bool isReticleFocused;
		#endregion

		#region Unity builtin methods
		private void Awake ()
		{
			// Each subscribed event name matches a private handler method further down in this
			// class.
			NotificationManager.Subscribe (this, "OnGameOver");
			NotificationManager.Subscribe (this, "OnLevelUp");
			NotificationManager.Subscribe (this, "OnKnifeHit");
			NotificationManager.Subscribe (this, "OnGameStart");
			NotificationManager.Subscribe (this, "OnSecondChance");
			NotificationManager.Subscribe (this, "OnSecondChanceAccept");

			audioManager = FindObjectOfType<AudioManager> ();
			throwManager = FindObjectOfType<ThrowManager> ();
			// The reticle needs at least two children, the ring first and the dot second, because
			// the focus tweens scale them in opposite directions.
			reticleRingTransform = reticleTranform.GetChild (0);
			reticleDotTransform = reticleTranform.GetChild (1);
			Init ();
		}

		private void Update ()
		{
			Aim (); 
		}
		#endregion

		/// <summary>
		/// Starts with aiming off, the reticle hidden and placed on the throw origin, so nothing
		/// reacts until a game-start notification.
		/// </summary>
		private void Init()
		{
			ResetReticlePosition ();
			SetAimActive (false);
			SetReticleActive (false);
		}

		private void Aim()
		{
			if (!aimEnabled)
			{
				return;
			}
				
			// On the press frame isDragging becomes true at once, so the drag branch below also
			// runs in that same frame.
			if(ANInput.PointerPhase == TouchPhase.Began)
			{
				OnMouseDown ();
			}

			if(isDragging)
			{
				OnMouseDrag ();

				// The drag update runs before the release check, so the throw distance uses the
				// reticle position of the release frame.
				if(ANInput.PointerPhase == TouchPhase.Ended)
				{
					OnMouseUp ();
				}
			}
				
		}

		public void SetAimActive (bool state)
		{
			aimEnabled = state;

			// Clearing isDragging drops a drag in progress, so releasing the pointer afterwards
			// cannot trigger a throw.
			if(!state)
			{
				isDragging = false;
			}
		}

		public void SetReticleActive (bool state)
		{
			reticleTranform.gameObject.SetActive (state);
		}

		private void ResetReticlePosition ()
		{
			reticleTranform.position = throwPosTransform.position;
		}

		#region down, drag, up mouse implementation
		private void OnMouseDown ()
		{
			isDragging = true;
			SetReticleActive (true);

			startPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// Depth is zeroed so that later differences measure only the 2D drag.
			startPos.z = 0f;
			ResetReticlePosition ();

			// Play a vibration like iOS keyboard tap
			audioManager.Vibrate(Jalrotra.Haptic.ImpactFeedback.LIGHT, false);
		}

		private void OnMouseDrag ()
		{
			Vector3 diff = Camera.main.ScreenToWorldPoint (Input.mousePosition) - startPos;
			diff.z = 0f;
			// The reticle moves from the throw origin by the drag scaled by sensitivity; with
			// sensitivity 2, a drag of (1, 0.5) puts it at origin + (2, 1).
			reticleTranform.position = throwPosTransform.position + diff * sensitivity;

			Collider2D other = Physics2D.OverlapPoint (reticleTranform.position, targetLayerMask);

			if(other)
			{
				TargetPart targetPart = other.GetComponent<TargetPart> ();

				// Only a TargetPart of type Center focuses the reticle; other parts, colliders
				// without a TargetPart, and empty space all unfocus it.
				if(targetPart && targetPart.part == TargetPart.PartType.Center)
				{
					SetReticleFocused ();
				} 
				else
				{
					SetReticleUnfocused ();
				}
			} 
			else
			{
				SetReticleUnfocused ();
			}
		}

		private void SetReticleFocused ()
		{
			// This guard keeps the scale tweens from restarting every frame while the reticle
			// stays over the center.
			if (isReticleFocused)
			{
				return;
			}

			reticleRingTransform.DOScale (0.6f, 0.1f);
			reticleDotTransform.DOScale (2f,  0.1f);

			isReticleFocused = true;
		}

		private void SetReticleUnfocused ()
		{
			if(!isReticleFocused)
			{
				return;
			}

			// Running focus tweens are killed first so they cannot keep pushing the scales after
			// the return to 1 has started.
			reticleRingTransform.DOKill();
			reticleDotTransform.DOKill();
			reticleDotTransform.DOScale (1f, 0.1f);
			reticleRingTransform.DOScale (1f, 0.1f);

			isReticleFocused = false;
		}

		private void OnMouseUp ()
		{
			isDragging = false;

			// Short drags cancel instead of throwing: with minThrowDistance 0.5, a reticle 0.3
			// from the origin throws nothing and aiming stays enabled.
			if ( Vector3.Distance(reticleTranform.position, throwPosTransform.position) > minThrowDistance)
			{
				throwManager.Throw (reticleTranform.position);
				SetAimActive (false);
			}

			// Whether or not a throw happened, the reticle goes back to the origin and is hidden.
			ResetReticlePosition ();
			SetReticleActive (false);
		}
		#endregion

		#region events
		private void OnKnifeHit ()
		{
			SetAimActive (true);
		}

		private void OnGameStart ()
		{
			SetAimActive (true);
		}

		private void OnGameOver()
		{
			ResetReticlePosition ();
			SetAimActive (false);
			SetReticleActive(false);
		}

		private void OnSecondChance ()
		{
			ResetReticlePosition ();
			SetAimActive (false);
			SetReticleActive (false);
		}

		private void OnSecondChanceAccept ()
		{
			SetAimActive (true);
		}

		private void OnLevelUp ()
		{ 
			ResetReticlePosition ();
			SetAimActive (false);
			SetReticleActive (false);
		}
		#endregion
	}
}
