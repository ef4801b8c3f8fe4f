// Plain stand-in of the Unity engine (not Unity's code): Renderer and SpriteRenderer. Nothing is
// drawn; a renderer keeps what the scripts set on it, and the size of its bounds comes from the
// size the scene builder gives it (1x1 unless set), scaled by lossyScale.

namespace UnityEngine
{
    public class Renderer : Component
    {
        // The size that is drawn, in the object's local units, before scaling.
        internal virtual Vector2 localSize
        {
            get { return Vector2.one; }
        }

        // The size of the world-space box around what is drawn: the local size scaled by lossyScale
        // (mirroring doesn't make it negative), flat in z.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = localSize;
                return new Bounds(new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Vector2 _size = Vector2.one;

        public Sprite sprite;
        public Color color = Color.white;

        // The sprite's drawn size in local units; the scene builder sets it in place of the
        // sprite's own size, as the art is a blank placeholder.
        public Vector2 size
        {
            get { return _size; }
            set { _size = value; }
        }

        internal override Vector2 localSize
        {
            get { return _size; }
        }
    }
}
