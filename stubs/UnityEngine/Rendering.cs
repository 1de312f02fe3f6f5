// Stand-in for the Unity engine: what renders holds its state only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class TrailRenderer : Component
    {
        public bool emitting { get; set; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Ignores tags, unlike Unity, which picks only cameras tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Engine.components.OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);

        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
    }

    // What it did: how often it played, and how many particles it emitted.
    public class ParticleSystem : Component
    {
        public int played { get; private set; }
        public int emitted { get; private set; }

        /// <summary>
        /// Only counts; no particles spawn, unlike Unity.
        /// </summary>
        public void Play() => played++;

        public void Emit(int count) => emitted += count;
    }
}

namespace UnityEngine.Tilemaps
{
    [Flags]
    public enum TileFlags
    {
        None = 0,
        LockColor = 1
    }

    public class Tile : Object
    {
        public Color color { get; set; } = Color.white;
        public TileFlags flags { get; set; } = TileFlags.LockColor;
    }

    public class Tilemap : Component
    {
        private readonly Dictionary<Vector3Int, (Tile tile, TileFlags flags, Color color)> _cells = new();

        public int tileCount => _cells.Count;

        /// <summary>
        /// A null tile throws here, unlike Unity, which clears the cell.
        /// </summary>
        public void SetTile(Vector3Int position, Tile tile) => _cells[position] = (tile, tile.flags, tile.color);

        public void SetTileFlags(Vector3Int position, TileFlags flags) => _cells[position] = _cells[position] with { flags = flags };

        public void SetColor(Vector3Int position, Color color)
        {
            if (_cells.TryGetValue(position, out var cell) && (cell.flags & TileFlags.LockColor) == 0)
            {
                _cells[position] = cell with { color = color };
            }
        }

        public Tile GetTile(Vector3Int position) => _cells.GetValueOrDefault(position).tile;

        public Color GetColor(Vector3Int position) => _cells.GetValueOrDefault(position).color;
    }
}
