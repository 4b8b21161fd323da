/*
 * Holds the die's logical state: cell, top, east and south labels, route string and move count.
 * Each roll moves the cell one step and swaps face labels, using 7 minus a label for the face
 * opposite. RFCPlayerController changes this state before it animates, and reverts it through the
 * same method.
 */
using System;
using UnityEngine;

public class RFCDieManager : MonoBehaviour
{
    public int topLabel;
    public int eastLabel;
    public int southLabel;

    public Vector2Int currentPosn;

    private GameObject dieObject;

    [SerializeField]
    private GameObject diePrefab;

    public string userGPS;
    public int moveCount;

    /// <summary>
    /// A new die starts at top 1, south 3 and east 5 with an empty route and is handed to the
    /// camera. The overload below sets the three labels explicitly.
    /// </summary>
    public void SpawnDie(Vector2Int startPosn)
    {
        ClearDie();
        currentPosn = startPosn;

        topLabel = 1;
        southLabel = 3;
        eastLabel = 5;
        userGPS = "";

        moveCount = 0;

        dieObject = new GameObject("Die");
        GameObject die = Instantiate(diePrefab);
        die.transform.position = new Vector3(startPosn.x, 0.5f, startPosn.y);
        die.transform.parent = dieObject.transform;
        die.AddComponent<RFCPlayerController>();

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
        die.AddComponent<RFCPlayerController>();

        FindObjectOfType<CameraController>().dieObject = die;
    }

    public void ClearDie()
    {
        Destroy(dieObject);
    }

    public void UpdateDie(string dir)
    {
        int temp;
        if (dir == "N")
        {
            currentPosn.y += 1;
            
            temp = topLabel;
            topLabel = southLabel;
            southLabel = 7 - temp;
        }
        else if (dir == "E")
        {
            // Rolling E sets the new top to the old west face (7 - east) and turns the old top to
            // the east. From top 1, east 5, the result is top 2, east 1.
            currentPosn.x += 1;

            temp = eastLabel;
            eastLabel = topLabel;
            topLabel = 7 - temp;
        }
        else if (dir == "S")
        {
            currentPosn.y -= 1;

            temp = southLabel;
            southLabel = topLabel;
            topLabel = 7 - temp;
        }
        else if (dir == "W")
        {
            currentPosn.x -= 1;

            temp = topLabel;
            topLabel = eastLabel;
            eastLabel = 7 - temp;
        }

        // If GPSManager.opposite pairs this move with the route's last letter, that letter is
        // dropped, so a step straight back cancels out. moveCount rises either way, so it also
        // counts reversals.
        if (userGPS.Length > 0 && GPSManager.opposite[dir[0]] == userGPS[userGPS.Length-1]) {
                // Not Adding to GPS if opposite of previous move
                userGPS = userGPS.Remove(userGPS.Length - 1, 1);
            } else {
                userGPS += dir;
            }

        moveCount += 1;
    }

    /// <summary>
    /// Reports which label occupied, in the spawn orientation (top 1, east 5, south 3, bottom 6,
    /// west 2, north 4), the position where desired now lies. With top 2, east 1, south 3, desired
    /// 1 is east, so the result is 5. Throws if no face matches.
    /// </summary>
    public static int GetCorrespondingLabel(int top, int east, int south, int desired)
    {
        if (desired == top)
        {
            return 1;
        }
        else if (desired == east)
        {
            return 5;
        }
        else if (desired == south)
        {
            return 3;
        }
        else if (desired == 7 - top)
        {
            return 6;
        }
        else if (desired == 7 - east)
        {
            return 2;
        }
        else if (desired == 7 - south)
        {
            return 4;
        }

        throw new Exception("CorrespondingLabel error");
    }
}
