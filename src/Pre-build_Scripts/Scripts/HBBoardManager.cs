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
                GameObject temp;
                // Create border
                if (i == 0 || i == m + 1 || j == 0 || j == n + 1)
                {
                    temp = Instantiate(borderPrefab);
                    temp.GetComponent<Renderer>().material.SetColor("_Color", new Color(0.2f, 0.1f, 0.05f));
                }
                // Create black space if blocked
                else if (blockedSpaces.Contains(new Vector2Int(j, i)))
                {
                    temp = Instantiate(borderPrefab);
                    temp.GetComponent<Renderer>().material.SetColor("_Color", Color.black);
                }
                // Create space
                else
                {
                    temp = Instantiate(spacePrefab);
                    if ((j+i) % 2 == 0) {
                        temp.GetComponent<Renderer>().material.SetColor("_Color", darkSpaces);
                    } else {
                        temp.GetComponent<Renderer>().material.SetColor("_Color", lightSpaces);
                    }
                    
                    if (j == endPosn.x && i == endPosn.y) {
                        temp.GetComponent<Renderer>().material.SetColor("_Color", endSpace);
                    }
                }
                temp.transform.position = new Vector3(j, 0f, i);
                temp.transform.parent = boardObject.transform;
                temp.name = $"{j},{i}";
            }
        }

        StaticBatchingUtility.Combine(boardObject);
        FindObjectOfType<CameraController>().secondary.gameObject.transform.position = new Vector3(n / 2 + 0.5f, m == Math.Max(m, n) ? m + 1: n, m / 2 + 0.5f);
    }

    public void ClearBoard()
    {
        Destroy(boardObject);
    }
}
