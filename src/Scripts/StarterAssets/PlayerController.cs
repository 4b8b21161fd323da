/*
 * Rolls the die cube one square per move. Update reads input each frame. HandleKey checks the
 * board edges and updates the die's logical state in DieManager at once, and the Roll coroutine
 * animates a quarter turn around the leading bottom edge. A move onto a blocked square, or onto
 * the goal with the wrong top label, is undone in DieManager immediately and animated as a roll
 * out and back through the shared moveBack flag. HandleKeyASYNC does the same for one compass
 * letter and can be awaited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Threading.Tasks;

public class PlayerController : MonoBehaviour
{
    [SerializeField]
    float rollSpeed = 5f;

    public bool settingsOn = false;

    /// <summary>
    /// True while Roll runs; Update takes no movement input while it is set.
    /// </summary>
    public bool isMoving;
    /// <summary>
    /// Set when a move must be undone. The roll in progress reads it after it finishes and rolls
    /// back once.
    /// </summary>
    private bool moveBack = false;
    
    // Update is called once per frame
    void Update()
    {
        // H toggles the UI unless settings are open. Movement waits while a roll is running or the
        // game is over.
        bool gameOver = FindObjectOfType<PuzzleManager>().gameOver;
        if (Input.GetKeyDown(KeyCode.H) && !settingsOn)
        {
            FindObjectOfType<PuzzleManager>().ToggleUI();
        }

        if (!isMoving && !gameOver)
        {
            HandleKey();
        }
    }

    void HandleKey() 
    {
        // Positions run from 1 to boardWidth in x and from 1 to boardHeight in y, and a key that
        // would leave the board is ignored. Only the first held key among A, D, W and S moves the
        // die. Because GetKey reports held keys, a key kept down rolls again as soon as the
        // previous roll ends.
        DieManager die = FindObjectOfType<DieManager>();
        BoardManager board = FindObjectOfType<BoardManager>();
        if (!settingsOn)
        {
            string oppDir = "";
            if (Input.GetKey(KeyCode.A) && die.currentPosn.x > 1) 
            {
                die.UpdateDie("W");
                Assemble(Vector3.left);
                oppDir = "E";
            }
            else if (Input.GetKey(KeyCode.D) && die.currentPosn.x < board.boardWidth)
            {
                die.UpdateDie("E");
                Assemble(Vector3.right);
                oppDir = "W";
            }
            else if (Input.GetKey(KeyCode.W) && die.currentPosn.y < board.boardHeight) 
            {
                die.UpdateDie("N");
                Assemble(Vector3.forward);
                oppDir = "S";
            }
            else if (Input.GetKey(KeyCode.S) && die.currentPosn.y > 1)
            {
                die.UpdateDie("S");
                Assemble(Vector3.back);
                oppDir = "N";
            }

            // The die state has already moved, so landing on a blocked square is reversed in
            // DieManager now, while the animation rolls forward and then back.
            if (board.blockedSpaces.Contains(die.currentPosn)) 
            {
                moveBack = true;
                die.UpdateDie(oppDir); // If you go back where you were only the block if shows up
            }

            // The goal square accepts the die only with the matching top label; otherwise the die
            // bounces back. The exception is when the start is also the goal and die.moveCount is
            // 0.
            if (die.currentPosn == board.endPosn && die.topLabel != board.endLabel) 
            {
                if (!(board.startPosn == board.endPosn && die.topLabel != board.endLabel && die.moveCount == 0))
                {
                    moveBack = true;
                    die.UpdateDie(oppDir); // If you go back where you were only the block if shows up
                }
            }
        }
    }

    void Assemble(Vector3 dir) 
    {
        // The pivot is the bottom edge on the side of travel, half a unit down and half a unit
        // ahead, which assumes a unit cube. The axis is horizontal and perpendicular to dir.
        Vector3 anchor = transform.position + (Vector3.down + dir) * 0.5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);

        StartCoroutine(Roll(anchor, axis, dir));
    }


    IEnumerator Roll(Vector3 anchor, Vector3 axis, Vector3 dir) 
    {
        isMoving = true;

        // With the default rollSpeed of 5, 18 steps of 5 degrees, 0.01 seconds apart, make one
        // quarter turn.
        for (int i = 0; i < 90 / rollSpeed; i++) 
        {
            transform.RotateAround(anchor, axis, rollSpeed);
            yield return new WaitForSeconds(.01f);
        }

        isMoving = false;

        if (moveBack) 
        {
            // Clearing the flag before rolling back keeps the return roll from bouncing again.
            moveBack = false;
            Assemble(dir * -1);
        }
    }

    /// <summary>
    /// Takes a compass letter rather than a keyboard key, so 'W' means west here; settingsOn and
    /// isMoving are not checked. The forward roll starts before the block and goal checks, but
    /// RollASYNC reads moveBack only after its loop, so a bounce set below still plays. Awaiting
    /// the returned task waits for the whole roll, including any return.
    /// </summary>
    public async Task HandleKeyASYNC(char key) 
    {
        DieManager die = FindObjectOfType<DieManager>();
        BoardManager board = FindObjectOfType<BoardManager>();
        
        string oppDir = "";
        Task roll = Task.CompletedTask;
        if (key == 'W' && die.currentPosn.x > 1) 
        {
            die.UpdateDie("W");
            roll = AssembleASYNC(Vector3.left);
            oppDir = "E";
        }
        else if (key == 'E' && die.currentPosn.x < board.boardWidth)
        {
            die.UpdateDie("E");
            roll = AssembleASYNC(Vector3.right);
            oppDir = "W";
        }
        else if (key == 'N' && die.currentPosn.y < board.boardHeight) 
        {
            die.UpdateDie("N");
            roll = AssembleASYNC(Vector3.forward);
            oppDir = "S";
        }
        else if (key == 'S' && die.currentPosn.y > 1)
        {
            die.UpdateDie("S");
            roll = AssembleASYNC(Vector3.back);
            oppDir = "N";
        }

        if (board.blockedSpaces.Contains(die.currentPosn)) 
        {
            moveBack = true;
            die.UpdateDie(oppDir); // If you go back where you were only the block if shows up
        }

        if (die.currentPosn == board.endPosn && die.topLabel != board.endLabel) 
        {
            if (!(board.startPosn == board.endPosn && die.topLabel != board.endLabel && die.moveCount == 0))
            {
                moveBack = true;
                die.UpdateDie(oppDir); // If you go back where you were only the block if shows up
            }
        }
        await roll;
    }

    async Task AssembleASYNC(Vector3 dir) 
    {
        Vector3 anchor = transform.position + (Vector3.down + dir) * 0.5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);

        await RollASYNC(anchor, axis, dir);
    }

    async Task RollASYNC(Vector3 anchor, Vector3 axis, Vector3 dir) 
    {
        for (int i = 0; i < 90 / rollSpeed; i++) 
        {
            transform.RotateAround(anchor, axis, rollSpeed);
            // Task.Delay paces the steps by elapsed time rather than by frames.
            await Task.Delay(10);
        }

        if (moveBack) 
        {
            moveBack = false;
            await AssembleASYNC(dir * -1);
        }
    }
}
