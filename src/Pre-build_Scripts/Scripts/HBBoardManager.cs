/*
 * Builds the playable grid as tile objects under one parent object, with a one-tile border ring
 * around it. It colours each tile by parity, by the blocked list or as the goal, and stores the
 * board size, start, goal and goal label that the die, player and puzzle scripts read back. Tiles
 * are named "x,y" so that other code can find them with GameObject.Find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HBBoardManager : MonoBehaviour
{
    public int boardWidth;
    public int boardHeight;
    public int endLabel;

    public Vector2Int startPosn;
    public Vector2Int endPosn;
    public List<Vector2Int> blockedSpaces;

    public Color lightSpaces = new Color (0.4f, 0.2f, 0.1f);
    public Color darkSpaces = new Color (0.67f, 0.47f, 0.30f);

    public Color endSpace = new Color (1f, 0f, 0f);


    private GameObject boardObject;

    [SerializeField]
    private GameObject spacePrefab;

    [SerializeField]
    private GameObject borderPrefab;

    [SerializeField]
    private List<Sprite> labelSprites;

    /// <summary>
    /// Rows i map to z and columns j map to x, each running from 0 to size+1. An 8 by 8 board
    /// therefore makes 100 objects, with playable cells at 1..8 and the border at 0 and 9. The old
    /// board is destroyed first, and boardObject then refers only to the new one.
    /// </summary>
    public void SpawnBoard(int m, int n, Vector2Int startPosn, Vector2Int endPosn, int label)
    {
        ClearBoard();
        boardObject = new GameObject("Board");

        boardHeight = m;
        boardWidth = n;

        endLabel = label;
        this.startPosn = startPosn;
        this.endPosn = endPosn;

        for (int i = 0; i <= m+1; i++)
        {
            for (int j = 0; j <= n+1; j++)
            {
                GameObject space;
                // Create border
                if (i == 0 || i == m + 1 || j == 0 || j == n + 1)
                {
                    space = Instantiate(borderPrefab);
                    space.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.2f, 0.1f, 0.05f));
                }
                // Create black space if blocked
                else if (blockedSpaces.Contains(new Vector2Int(j, i)))
                {
                    // Blocked cells are matched as (x, y) = (j, i) and use the border prefab,
                    // painted black.
                    space = Instantiate(borderPrefab);
                    space.GetComponent<Renderer>().material.SetColor("_Color", Color.black);
                }
                // Create space
                else
                {
                    space = Instantiate(spacePrefab);
                    // An even x+y gets darkSpaces and an odd x+y gets lightSpaces;
                    // HBPuzzleManager.ColorPath uses the same rule to restore tiles.
                    if ((j+i) % 2 == 0) {
                        space.GetComponent<Renderer>().material.SetColor("_Color", darkSpaces);
                    } else {
                        space.GetComponent<Renderer>().material.SetColor("_Color", lightSpaces);
                    }
                    
                    // The goal tile's colour overrides the parity colour.
                    if (j == endPosn.x && i == endPosn.y) {
                        space.GetComponent<Renderer>().material.SetColor("_Color", endSpace);
                    }
                }
                space.transform.position = new Vector3(j, 0f, i);
                space.transform.parent = boardObject.transform;
                space.name = $"{j},{i}";
            }
        }

        StaticBatchingUtility.Combine(boardObject);
        // The secondary camera sits over the board centre. Its height is m+1 when rows are the
        // larger side and n otherwise, so m=4, n=6 gives (3.5, 6, 2.5).
        FindObjectOfType<CameraController>().secondary.gameObject.transform.position = new Vector3(n / 2f + 0.5f, m == Math.Max(m, n) ? m + 1: n, m / 2f + 0.5f);
    }

    public void ClearBoard()
    {
        Destroy(boardObject);
    }
}
