/*
 * Reads keyboard input for the die, updates die state through RFCDieManager and animates a
 * 90-degree roll about the die's leading bottom edge. After each manual move the path is recolored
 * and the move is checked against the puzzle rules. A rejected move is reverted at once, and the
 * die rolls forward and then back. isMoving blocks input until a roll ends, and HandleKeyASYNC
 * gives an awaitable version used for scripted playback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading.Tasks;

public class RFCPlayerController : MonoBehaviour
{
    public bool settingsOn = false;

    public bool isMoving = false;
    private bool moveBack = false;

    [SerializeField] private float rollSpeed = 5.0f;

    private void Update()
    {

        bool gameOver = FindObjectOfType<RFCPuzzleManager>().gameOver;


        if(Input.GetKeyDown(KeyCode.H) && !settingsOn)
        {
            FindObjectOfType<RFCPuzzleManager>().ToggleUI();
        }

        // While a roll runs or the game is over no key is read, so a held key repeats one move per
        // finished roll.
        if (isMoving || gameOver)
            return;

        HandleKey();
    }

    private void HandleKey()
    {
        RFCDieManager dieManager = FindObjectOfType<RFCDieManager>();
        RFCBoardManager boardManager = FindObjectOfType<RFCBoardManager>();
        RFCPuzzleManager puzzleManager = FindObjectOfType<RFCPuzzleManager>();


        if (settingsOn)
            return;

        string key = "";

        // Moves stay within columns 1..boardWidth and rows 1..boardHeight; key records the
        // opposite letter so the move can be reversed.
        if (Input.GetKey(KeyCode.A) && dieManager.currentPosn.x > 1)
        {
            dieManager.UpdateDie("W");
            Assemble(Vector3.left);
            key = "E";
        }
        else if (Input.GetKey(KeyCode.D) && dieManager.currentPosn.x < boardManager.boardWidth)
        {
            dieManager.UpdateDie("E");
            Assemble(Vector3.right);
            key = "W";
        }
        else if (Input.GetKey(KeyCode.W) && dieManager.currentPosn.y < boardManager.boardHeight)
        {
            dieManager.UpdateDie("N");
            Assemble(Vector3.forward);
            key = "S";
        }
        else if (Input.GetKey(KeyCode.S) && dieManager.currentPosn.y > 1)
        {
            dieManager.UpdateDie("S");
            Assemble(Vector3.back);
            key = "N";
        }

        FindObjectOfType<RFCPuzzleManager>().ColorPath();

        // Because && binds before ||, a move is rejected when the die lands on a path cell other
        // than the newest (unless the path has two cells), or reaches the goal with the wrong top
        // label, or shows the goal label on top anywhere but start or goal, or reaches the goal
        // correctly before every cell is colored.
        if (puzzleManager.coloredSpaces.Count != 2 &&
            puzzleManager.coloredSpaces.Contains(dieManager.currentPosn) &&
            puzzleManager.coloredSpaces.FindIndex(a => a == dieManager.currentPosn) != puzzleManager.coloredSpaces.Count - 1 || 
            (dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel || 
            dieManager.topLabel == boardManager.endLabel &&
            dieManager.currentPosn != boardManager.startPosn && dieManager.currentPosn != boardManager.endPosn ||
            dieManager.topLabel == boardManager.endLabel && dieManager.currentPosn == boardManager.endPosn && puzzleManager.coloredSpaces.Count != boardManager.boardWidth * boardManager.boardHeight))
        {
            moveBack = true;
            dieManager.UpdateDie(key);
        }

    }

    private void Assemble(Vector3 dir)
    {
        // The pivot is the bottom edge on the side of travel, half a unit below and ahead of the
        // die's centre.
        Vector3 anchor = this.transform.position + (Vector3.down + dir) * .5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);
        StartCoroutine(Roll(anchor, axis, dir));
    }

    private IEnumerator Roll(Vector3 anchor, Vector3 axis, Vector3 dir)
    {
        isMoving = true;

        // With rollSpeed 5 this runs 18 steps of 5 degrees, about 0.01 s apart, for a quarter
        // turn.
        for (int i = 0; i < 90 / rollSpeed; i++)
        {
            this.transform.RotateAround(anchor, axis, rollSpeed);
            yield return new WaitForSeconds(0.01f);
        }

        isMoving = false;

        // The die state was already reversed when moveBack was set, so this only rolls the model
        // back the opposite way.
        if(moveBack)
        {
            moveBack = false;
            Assemble(dir * -1);
        }
    }

    public async Task HandleKeyASYNC(char key)
    {
        RFCDieManager dieManager = FindObjectOfType<RFCDieManager>();
        RFCBoardManager boardManager = FindObjectOfType<RFCBoardManager>();
        RFCPuzzleManager puzzleManager = FindObjectOfType<RFCPuzzleManager>();

        string dirKey = "";
        Task roll = Task.CompletedTask;

        if (key == 'W' && dieManager.currentPosn.x > 1)
        {
            dieManager.UpdateDie("W");
            roll = AssembleASYNC(Vector3.left);
            dirKey = "E";
        }
        else if (key == 'E' && dieManager.currentPosn.x < boardManager.boardWidth)
        {
            dieManager.UpdateDie("E");
            roll = AssembleASYNC(Vector3.right);
            dirKey = "W";
        }
        else if (key == 'N' && dieManager.currentPosn.y < boardManager.boardHeight)
        {
            dieManager.UpdateDie("N");
            roll = AssembleASYNC(Vector3.forward);
            dirKey = "S";
        }
        else if (key == 'S' && dieManager.currentPosn.y > 1)
        {
            dieManager.UpdateDie("S");
            roll = AssembleASYNC(Vector3.back);
            dirKey = "N";
        }


        // Scripted moves are rejected only for reaching the goal with the wrong top label, except
        // when start and goal coincide and moveCount is still zero.
        if (dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel)
        {

            if (!(boardManager.startPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel && dieManager.moveCount == 0))
            {
                moveBack = true;
                dieManager.UpdateDie(dirKey);
            }

        }
        // The roll started above runs until its first delay, so a moveBack set here is seen when
        // the forward roll ends and triggers the return roll.
        await roll;
    }



    private async Task AssembleASYNC(Vector3 dir)
    {
        Vector3 anchor = this.transform.position + (Vector3.down + dir) * .5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);
        await RollASYNC(anchor, axis, dir);
    }

    private async Task RollASYNC(Vector3 anchor, Vector3 axis, Vector3 dir)
    {
        for (int i = 0; i < 90 / rollSpeed; i++)
        {
            this.transform.RotateAround(anchor, axis, rollSpeed);
            await Task.Delay(10);
        }

        if (moveBack)
        {
            moveBack = false;
            await AssembleASYNC(dir * -1);
        }
    }
}
