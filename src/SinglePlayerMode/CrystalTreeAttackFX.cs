/*
 * Draws a crystal tree's attack as a two-part sprite beam stretched from the tree toward its
 * target. InitForCrystalTree activates the object, aims and mirrors it along the path, stretches
 * the first sprite part, places the second at the far end, tints both by the tree's owner and
 * starts the Attack animation. The myCrystalTree setter must be called before initializing, since
 * both the tint and DealDamage read the tree.
 */
using UnityEngine;
namespace SinglePlayerMode
{
	/// <summary>
	/// Crystal tree attack FX.
	/// </summary>
	public class CrystalTreeAttackFX : BaseAttackFX {
		// references
		protected CrystalTree _myCrystalTree;
		// components
		protected Transform _spritePart1Transform;
		protected Transform _spritePart2Transform;
		protected SpriteRenderer _spritePart1SpriteRenderer;
		protected SpriteRenderer _spritePart2SpriteRenderer;

		public CrystalTree myCrystalTree{
			set{ _myCrystalTree = value; }
		}

		#region Unity callbacks
		/// <summary>
		/// Both child transforms must exist under these exact names, or Find returns null and the
		/// GetComponent calls fail.
		/// </summary>
		protected override void Awake(){
			base.Awake ();
			_spritePart1Transform = _myTransform.Find ("Sprite_Part_1");
			_spritePart2Transform = _myTransform.Find ("Sprite_Part_2");
			_spritePart1SpriteRenderer = _spritePart1Transform.GetComponent<SpriteRenderer> ();
			_spritePart2SpriteRenderer = _spritePart2Transform.GetComponent<SpriteRenderer> ();
		}
		#endregion

		/// <summary>
		/// Inits for crystal tree.
		/// </summary>
		/// <param name="initialPosition">Initial position.</param>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="startHeight">Start height.</param>
		/// <param name="endHeight">End height.</param>
		public void InitForCrystalTree(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight){
			gameObject.SetActive (true);

			// move direction
			Vector3 moveDirection = targetPosition - initialPosition;

			// set rotation
			if (moveDirection.x != 0f) {
				// The angle uses a slope that includes the height difference. For example, dx 4,
				// dy 0, start height 0 and end height 4 give atan(1) = 45 degrees. A purely
				// vertical path skips the division by zero: upward gets -90 and downward or zero
				// gets 90.
				_myTransform.rotation = Quaternion.Euler (0f, 0f, 
					Mathf.Atan ((moveDirection.y + endHeight - startHeight) / moveDirection.x) * Mathf.Rad2Deg);
			} else if (moveDirection.y > 0) {
				_myTransform.rotation = Quaternion.Euler (0f, 0f, -90f);
			} else {
				_myTransform.rotation = Quaternion.Euler (0f, 0f, 90f);
			}

			moveDirection.z = 0;
			moveDirection.Normalize ();
			float moveDirectionHorizontalComponent = Vector3.Dot (moveDirection, Vector3.right);

			// set scale
			if (moveDirectionHorizontalComponent > 0f) {
				_myTransform.localScale = Vector3.one;
			} else {
				_myTransform.localScale = new Vector3 (-1f, 1f, 1f);
			}

			// z is set to the initial y, so depth follows ground position.
			_myTransform.position = new Vector3 (initialPosition.x, initialPosition.y + startHeight, initialPosition.y);

			// reset length
			float length = new Vector3(targetPosition.x - initialPosition.x, targetPosition.y - initialPosition.y + endHeight - startHeight, 0).magnitude;
			_spritePart1Transform.localScale = new Vector3 (length / 27.6f, 1f, 1f);
			_spritePart2Transform.localPosition = new Vector3 (length, 0f, -0.1f);
			// Only the red channel differs between owners; green, blue and alpha are the same in
			// every case.
			switch (_myCrystalTree.owner) {
			case PlayerList.Player1:
				_spritePart1SpriteRenderer.color = new Color32(51, 128, 128, 178);
				_spritePart2SpriteRenderer.color = new Color32(51, 128, 128, 178);
				break;
			case PlayerList.Player2:
				_spritePart1SpriteRenderer.color = new Color32(204, 128, 128, 178);
				_spritePart2SpriteRenderer.color = new Color32(204, 128, 128, 178);
				break;
			case PlayerList.Player3:
				_spritePart1SpriteRenderer.color = new Color32(76, 128, 128, 178);
				_spritePart2SpriteRenderer.color = new Color32(76, 128, 128, 178);
				break;
			case PlayerList.Player4:
				_spritePart1SpriteRenderer.color = new Color32(178, 128, 128, 178);
				_spritePart2SpriteRenderer.color = new Color32(178, 128, 128, 178);
				break;
			default:
				_spritePart1SpriteRenderer.color = new Color32(128, 128, 128, 178);
				_spritePart2SpriteRenderer.color = new Color32(128, 128, 128, 178);
				break;
			}

			_myAnimator.SetBool ("Attack", true);
		}

		/// <summary>
		/// Deal the damage to the first target in the CrystalTree's target list.
		/// </summary>
		protected void DealDamage(){
			_myCrystalTree.DealDamageToFirstTarget ();
		}
	}
}
