/*
 * Builds the playing grid: a ring of border tiles around m rows by n columns of checkered spaces.
 * Blocked cells reuse the border prefab, and the goal cell shows a label sprite. SpawnBoard
 * destroys the old board and records size, start, goal and goal label. It then parents every tile
 * under one root, batches them and puts the secondary camera above the board.
 */
using System.Collections.Generic;
using UnityEngine;
using Math = System.Math;

public class BoardManager : MonoBehaviour
{
    public int boardWidth;
    public int boardHeight;

    [SerializeField]
    private GameObject spacePrefab;
    [SerializeField]
    private GameObject borderPrefab;

    public int endLabel;

    public Color lightSpaces = new Color(0.4f, 0.2f, 0.1f);
    public Color darkSpaces = new Color(0.67f, 0.47f, 0.3f);
    public Color labelColor = new Color(0.67f, 0.47f, 0.3f);

    public Color borderColor = new Color(0.3f, 0.3f, 0.15f);
    public Color blockedSpaceColor = new Color(0.3f, 0.3f, 0.15f);

    public Vector2Int startPosn, endPosn;

    GameObject boardObject;

    [SerializeField] List<Sprite> labelSprites;

    public List<Vector2Int> blockedSpaces;

    public void SpawnBoard(int m, int n, Vector2Int startPosn, Vector2Int endPosn, int label)
    {
        ClearBoard();

        boardObject = new GameObject("Board");

        boardHeight = m;
        boardWidth = n;

        this.endLabel = label;

        this.startPosn = startPosn;
        this.endPosn = endPosn;

        // Indices run 0..m+1 and 0..n+1, so the outer ring is border and playable cells are 1..m
        // by 1..n, with j as x and i as the z coordinate.
        for (int i = 0; i <= m + 1; i++)
        {
            for (int j = 0; j <= n + 1; j++)
            {
                GameObject space;

                if (i == 0 || i == m + 1 || j == 0 || j == n + 1)
                {
                    space = Instantiate(borderPrefab);

                    space.GetComponent<Renderer>().material.SetColor("_Color", borderColor);
                }
                else if (blockedSpaces.Contains(new Vector2Int(j, i)))
                {
                    // Reached only for playable cells listed in blockedSpaces, matched as (column
                    // j, row i).
                    space = Instantiate(borderPrefab);
                    space.GetComponent<Renderer>().material.SetColor("_Color", blockedSpaceColor);
                }
                else
                {
                    space = Instantiate(spacePrefab);

                    // Checkerboard rule: an even sum such as (1,1) gets darkSpaces, while (2,1)
                    // gets lightSpaces.
                    if ((j + i) % 2 == 0)
                    {
                        space.GetComponent<Renderer>().material.SetColor("_Color", darkSpaces);
                    }
                    else
                    {
                        space.GetComponent<Renderer>().material.SetColor("_Color", lightSpaces);
                    }

                    if (j == endPosn.x && i == endPosn.y)
                    {
                        // endLabel counts from one, so label 1 uses the first sprite.
                        space.GetComponentInChildren<SpriteRenderer>().sprite = labelSprites[endLabel - 1];
                        space.GetComponentInChildren<SpriteRenderer>().color = labelColor;
                        space.GetComponentInChildren<SpriteRenderer>().enabled = true;
                    }
                }

                space.transform.position = new Vector3(j, 0, i);
                space.transform.parent = boardObject.transform;
                // Names such as "3,5" let other code find a tile by its x,y position.
                space.name = $"{j},{i}";
            }
        }

        StaticBatchingUtility.Combine(boardObject);
        // The camera sits over the centre at height m+1 when m is at least n, otherwise n; an 8 by
        // 8 board gives (4.5, 9, 4.5).
        FindObjectOfType<CameraController>().secondary.gameObject.transform.position = 
            new Vector3(n / 2f + 0.5f, m == Math.Max(m, n) ? m + 1 : n, m / 2f + 0.5f);
    }

    public void ClearBoard()
    {
        Destroy(boardObject);
    }
}
