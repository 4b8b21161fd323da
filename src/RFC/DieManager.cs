/*
 * Tracks a die's grid position and the labels on its top, east and south faces, spawns the visible
 * die and updates its state one cell per roll. Each roll also keeps userGPS, a string of compass
 * letters that shrinks when a move reverses the last one. It also counts moves and shows the
 * position on the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class DieManager : MonoBehaviour
{
    [SerializeField]
    private GameObject diePrefab;

    public int topLabel, eastLabel, southLabel;

    public Vector2Int currentPosn;

    GameObject dieObject;

    public string userGPS;

    public int moveCount;

    public void SpawnDie(Vector2Int startPosn)
    {
        ClearDie();

        currentPosn = startPosn;
        // Starting orientation: 1 on top, 3 facing south, 5 facing east; opposite faces sum to 7.
        topLabel = 1;
        southLabel = 3;
        eastLabel = 5;

        userGPS = "";

        moveCount = 0;

        dieObject = new GameObject("Die");

        GameObject die = Instantiate(diePrefab);

        die.transform.position = new Vector3(startPosn.x, 0.5f, startPosn.y);
        die.transform.parent = dieObject.transform;

        die.AddComponent<PlayerController>();

        // Each spawn creates a new die object, so the camera is pointed at it again.
        FindObjectOfType<CameraController>().dieObject = die;
    }

    public void SpawnDie(Vector2Int startPosn, int topLabel, int southLabel, int eastLabel)
    {
        ClearDie();

        currentPosn = startPosn;
        this.topLabel = topLabel;
        this.southLabel = southLabel;
        this.eastLabel = eastLabel;

        userGPS = "";

        moveCount = 0;

        dieObject = new GameObject("Die");

        GameObject die = Instantiate(diePrefab);

        die.transform.position = new Vector3(startPosn.x, 0.5f, startPosn.y);
        die.transform.parent = dieObject.transform;

        die.AddComponent<PlayerController>();

        FindObjectOfType<CameraController>().dieObject = die;
    }

    public void ClearDie()
    {
        Destroy(dieObject);
    }

    public void UpdateDie(string dir)
    {
        // Rolling north raises the south face and sends the old top to the north side, so the new
        // south is 7 minus the old top; from top 1, south 3 it becomes top 3, south 6.
        if(dir == "N")
        {
            currentPosn.y += 1;

            int temp = topLabel;

            topLabel = southLabel;
            southLabel = 7 - temp;
        }
        else if(dir == "E")
        {
            currentPosn.x += 1;

            int temp = eastLabel;

            eastLabel = topLabel;
            topLabel = 7 - temp;
        }
        else if (dir == "S")
        {
            currentPosn.y -= 1;

            int temp = southLabel;

            southLabel = topLabel;
            topLabel = 7 - temp;
        }
        else if (dir == "W")
        {
            currentPosn.x -= 1;

            int temp = topLabel;

            topLabel = eastLabel;
            eastLabel = 7 - temp;
        }

        // When GPSManager.opposite maps this move's letter to the last recorded letter, that
        // letter is removed instead of a new one being appended.
        if(userGPS.Length > 0 && GPSManager.opposite[dir[0]] == userGPS[userGPS.Length - 1])
        {
            userGPS = userGPS.Remove(userGPS.Length - 1, 1);
        }
        else
        {
            userGPS += dir;
        }

        moveCount++;
        FindObjectOfType<HUDManager>().currentPosnText.text = $"Current Posn: ({currentPosn.x},{currentPosn.y})";
    }

    /// <summary>
    /// Finds which face of a die in spawn orientation sits where desired sits now; with top 3, east
    /// 5, south 6 and desired 6, it returns 3.
    /// </summary>
    public static int GetCorrespondingLabel(int top, int east, int south, int desired)
    {
        if (desired == top)
            return 1;

        if (desired == east)
            return 5;

        if (desired == south)
            return 3;

        if (desired == 7 - top)
            return 6;

        if (desired == 7 - east)
            return 2;

        if (desired == 7 - south)
            return 4;

        throw new System.Exception("CorrespondingLabel error");
    }
}
