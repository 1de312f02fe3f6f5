using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class DrawDeaths : MonoBehaviour
{
    // Singleton
    public static DrawDeaths instance;

    private class DeathPosition
    {
        public Vector3Int position;
        public float currentIndex;

        public DeathPosition(Vector3Int position, float currentIndex)
        {
            this.position = position;
            this.currentIndex = currentIndex;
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
        var homies = new List<Vector2Int>();
        var endHomies = new List<DeathPosition>();
        
        foreach (var pos in deathPositions)
        {
            homies.Add(new Vector2Int(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y)));
        }

        foreach (var homie in homies)
        {
            var isInList = false;
            var intencity = 1f;
            var position = new Vector3Int(homie.x, homie.y, 0);
            
            foreach (var endHomie in endHomies)
            {
                
                if (endHomie.position == position)
                {
                    endHomie.currentIndex++;
                    isInList = true;
                }
            }
            
            if(!isInList)
                endHomies.Add(new DeathPosition(position, intencity));
        }
        
        foreach (var endHomie in endHomies)
        {
            tilemap.SetTile(endHomie.position, whiteTile);
            tilemap.SetTileFlags(endHomie.position, TileFlags.None);
            tilemap.SetColor(endHomie.position, gradient.Evaluate(endHomie.currentIndex / deathPositions.Length));
        }
    }
}
