/*
 * Draws a tree's attack as a two-part sprite stretched from the tree to its target.
 * InitForCrystalTree shows the object, aims and mirrors it, sizes the beam to the distance, tints
 * both parts by the tree's owner and starts the Attack animation. DealDamage passes the hit back
 * to the tree set through myCrystalTree, which must be assigned before either method runs.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public class CrystalTreeAttackFX : BaseAttackFX
    {
        protected CrystalTree _myCrystalTree;
        protected Transform _spritePart1Transform;
        protected Transform _spritePart2Transform;
        protected SpriteRenderer _spritePart1SpriteRenderer;
        protected SpriteRenderer _spritePart2SpriteRenderer;

        public CrystalTree myCrystalTree
        {
            set { _myCrystalTree = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Both children must exist under these exact names, or the GetComponent calls below
            // fail on a null transform.
            _spritePart1Transform = _myTransform.Find("Sprite_Part_1");
            _spritePart2Transform = _myTransform.Find("Sprite_Part_2");
            _spritePart1SpriteRenderer = _spritePart1Transform.GetComponent<SpriteRenderer>();
            _spritePart2SpriteRenderer = _spritePart2Transform.GetComponent<SpriteRenderer>();
        }

        public void InitForCrystalTree(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight)
        {
            gameObject.SetActive(true);
            Vector3 direction = targetPosition - initialPosition;
            if (direction.x != 0f) { 
                // The angle includes the height change, so direction (4, 2) with heights rising by
                // 2 gives a slope of 4/4 and a rotation of 45 degrees. Atan stays within ±90
                // degrees, and facing left is handled by the scale flip below.
                _myTransform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan((direction.y + endHeight - startHeight) / direction.x) * Mathf.Rad2Deg);
            } else {
                if (direction.y > 0f) {
                    _myTransform.rotation = Quaternion.Euler(0f, 0f, -90f);
                } else {
                    _myTransform.rotation = Quaternion.Euler(0f, 0f, 90f);
                }
            }
            direction.z = 0f;
            direction.Normalize();
            // Only the sign of the x component matters here, and a straight up or down direction
            // gives zero and is mirrored.
            float dot = Vector3.Dot(direction, Vector3.right);
            if (dot > 0f) {
                _myTransform.localScale = Vector3.one;
            } else {
                _myTransform.localScale = new Vector3(-1f, 1f, 1f);
            }
            // The z position takes the ground y rather than the raised height.
            _myTransform.position = new Vector3(initialPosition.x, initialPosition.y + startHeight, initialPosition.y);
            // This is the same raised vector used for the angle, so the beam length matches its
            // tilt: (4, 2) with a rise of 2 gives about 5.66.
            float length = new Vector3(targetPosition.x - initialPosition.x, targetPosition.y - initialPosition.y + endHeight - startHeight, 0f).magnitude;
            _spritePart1Transform.localScale = new Vector3(length / 27.6f, 1f, 1f);
            // The second part sits at the far end of the beam, offset by -0.1 in z from the first.
            _spritePart2Transform.localPosition = new Vector3(length, 0f, -0.1f);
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
            _myAnimator.SetBool("Attack", true);
        }

        protected void DealDamage()
        {
            _myCrystalTree.DealDamageToFirstTarget();
        }
    }
}
