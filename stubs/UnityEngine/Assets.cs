// Stand-in for Unity's assets and scene parts that only hold values (Sprite, Texture2D, Material,
// Font, TextAsset, AudioClip, Camera, Renderer, SpriteRenderer, Animator, ParticleSystem,
// Collider2D): no renderer, no audio device, no physics.
using System;

namespace UnityEngine
{
    public class Texture : Object { public int width = 1, height = 1; }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1, 1, 0));
    }
    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue;
        public Vector2 mainTextureOffset;
        public void SetTextureOffset(string propertyName, Vector2 offset) => mainTextureOffset = offset;
    }
    public class Font : Object { }
    public class AudioClip : Object { }
    public class TextAsset : Object
    {
        string content = "";
        public TextAsset() { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; set; }
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial { get => material; set => material = value; }
        public int sortingOrder;
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    public class Collider2D : Behaviour
    {
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
}
