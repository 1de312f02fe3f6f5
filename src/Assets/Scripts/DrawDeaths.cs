/*
 * Paints a heat map of the player's deaths onto a tilemap. Draw snaps each recorded death from
 * PlayerMovement to the nearest whole cell and merges deaths in the same cell into one counted
 * entry. It then places a white tile on each cell, tinted by the gradient at that cell's share of
 * all deaths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class DrawDeaths : MonoBehaviour
{
    // Singleton
    public static DrawDeaths instance;

    /// <summary>
    /// One map cell and the number of deaths in it; count is a float so the share below divides
    /// without integer truncation.
    /// </summary>
    private class DeathPosition
    {
        public Vector3Int position;
        public float count;

        public DeathPosition(Vector3Int position, float count)
        {
            this.position = position;
            this.count = count;
        }
    }

    [SerializeField] private Tilemap tilemap;
    [SerializeField] private Tile whiteTile;
    
    [SerializeField] private Gradient gradient;

    private void Awake()
    {
        instance = this;
    }

    public void Draw()
    {
        var deathPositions = PlayerMovement.Instance.deathPositions.ToArray();
        var roundedPositions = new List<Vector2Int>();
        var uniquePositions = new List<DeathPosition>();
        
        foreach (var pos in deathPositions)
        {
            // Each axis rounds to the nearest integer, e.g. (2.4, -0.6) lands in cell (2, -1).
            roundedPositions.Add(new Vector2Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y)));
        }

        foreach (var roundedPosition in roundedPositions)
        {
            var isInList = false;
            var position = new Vector3Int(roundedPosition.x, roundedPosition.y, 0);
            
            foreach (var uniquePosition in uniquePositions)
            {
                
                if (uniquePosition.position == position)
                {
                    uniquePosition.count++;
                    isInList = true;
                }
            }
            
            if(!isInList)
                uniquePositions.Add(new DeathPosition(position, 1f));
        }
        
        foreach (var uniquePosition in uniquePositions)
        {
            tilemap.SetTile(uniquePosition.position, whiteTile);
            // Flags are cleared so SetColor takes effect, since a tile with a locked color keeps
            // its own tint.
            tilemap.SetTileFlags(uniquePosition.position, TileFlags.None);
            // Share of all deaths, e.g. 10 deaths with 3 in this cell samples the gradient at 0.3;
            // the value is at most 1.
            tilemap.SetColor(uniquePosition.position, gradient.Evaluate(uniquePosition.count / deathPositions.Length));
        }
    }
}
