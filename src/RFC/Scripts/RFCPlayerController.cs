/*
 * Turns keys into die rolls. Each roll is applied to RFCDieManager first and then animated as a 90
 * degree turn about the die's leading bottom edge. After each step RFCPuzzleManager recolours the
 * path, and if the result breaks a rule the die state is reverted and the animation rolls back.
 * isMoving blocks input during a roll. The async variants take direction letters instead of keys
 * so that a route can be replayed.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

public class RFCPlayerController : MonoBehaviour
{
    [SerializeField]
    private float rollSpeed = 5f;

    public bool settingsOn;

    public bool isMoving;
    private bool moveBack;

    private void Update()
    {
        // H toggles the UI even mid-roll; moves wait until any roll ends and stop after the game
        // is over.
        bool gameOver = FindObjectOfType<RFCPuzzleManager>().gameOver;
        if (Input.GetKeyDown(KeyCode.H) && !settingsOn)
        {
            FindObjectOfType<RFCPuzzleManager>().ToggleUI();
        }

        // Code below handles movement

        if (isMoving || gameOver) return;

        HandleKey();
    }

    /// <summary>
    /// Moves are bounded to 1..boardWidth by 1..boardHeight, and blocked spaces are not checked
    /// here. Held keys are tried in the order A, D, W, S.
    /// </summary>
    private void HandleKey()
    {
        RFCDieManager dieManager = FindObjectOfType<RFCDieManager>();
        RFCBoardManager boardManager = FindObjectOfType<RFCBoardManager>();
        RFCPuzzleManager puzzleManager = FindObjectOfType<RFCPuzzleManager>();

        if (settingsOn) return;
        string backDir = "";
        if (Input.GetKey(KeyCode.A) && dieManager.currentPosn.x > 1)
        {
            dieManager.UpdateDie("W");
            Assemble(Vector3.left);
            backDir = "E";
        }
        else if (Input.GetKey(KeyCode.D) && dieManager.currentPosn.x < boardManager.boardWidth)
        {
            dieManager.UpdateDie("E");
            Assemble(Vector3.right);
            backDir = "W";
        }
        else if (Input.GetKey(KeyCode.W) && dieManager.currentPosn.y < boardManager.boardHeight)
        {
            dieManager.UpdateDie("N");
            Assemble(Vector3.forward);
            backDir = "S";
        }
        else if (Input.GetKey(KeyCode.S) && dieManager.currentPosn.y > 1)
        {
            dieManager.UpdateDie("S");
            Assemble(Vector3.back);
            backDir = "N";
        }

        // Highlight Path from the start
        puzzleManager.ColorPath();

        // ILLEGAL STATE
        // Logic for puzzles with normal start and ending conditions
        if ((puzzleManager.coloredSpaces.Count != 2 && puzzleManager.coloredSpaces.Contains(dieManager.currentPosn) && puzzleManager.coloredSpaces.FindIndex(space => space == dieManager.currentPosn) != puzzleManager.coloredSpaces.Count - 1) // Backtracking or intersecting path
        || ((dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel)
        || (dieManager.topLabel == boardManager.endLabel && dieManager.currentPosn != boardManager.startPosn && dieManager.currentPosn != boardManager.endPosn)
        || (dieManager.topLabel == boardManager.endLabel && dieManager.currentPosn == boardManager.endPosn && puzzleManager.coloredSpaces.Count != boardManager.boardWidth * boardManager.boardHeight))) // Ending on space but not goal OR Start on goal but not move OR landed on correct end space not all colored
            {
                // A revert happens in four cases. The current cell may appear in coloredSpaces
                // before the last entry, which is skipped when exactly two cells are coloured. The
                // die may be on the goal with the wrong label, or show the goal label away from
                // start and goal. Or it may reach the goal correctly with fewer coloured cells
                // than width times height, such as 15 on a 5 by 3 board. The revert happens in
                // this call, so no later reader sees the rejected state.
                moveBack = true;
                dieManager.UpdateDie(backDir);
            }
    }

    private void Assemble(Vector3 dir)
    {
        
        // A die at (2, 0.5, 1) rolling forward anchors at (2, 0, 1.5), the edge it tips over.
        Vector3 anchor = transform.position + (Vector3.down + dir) * .5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);

        StartCoroutine(Roll(anchor, axis, dir));
    }

    private IEnumerator Roll(Vector3 anchor, Vector3 axis, Vector3 dir)
    {
        isMoving = true;
        // The roll takes 90/rollSpeed steps of rollSpeed degrees, which is 18 at the default 5.
        // StartCoroutine runs up to the first yield, so isMoving is true before HandleKey returns.
        for (int i = 0; i < 90/rollSpeed; i++)
        {
            transform.RotateAround(anchor, axis, rollSpeed);
            yield return new WaitForSeconds(.01f);
        }
        isMoving = false;
        if (moveBack) {
            moveBack = false;
            // The reverse roll starts in the same call that cleared isMoving, leaving input no
            // gap.
            Assemble(dir * -1);
        }
    }

    /// <summary>
    /// key is a direction letter, so 'W' means west. Only a wrong label on the goal is rejected,
    /// and it is waived while a die on a shared start and goal has made no move.
    /// </summary>
    public async Task HandleKeyASYNC(char key) {
        RFCDieManager dieManager = FindObjectOfType<RFCDieManager>();
        RFCBoardManager boardManager = FindObjectOfType<RFCBoardManager>();
        RFCPuzzleManager puzzleManager = FindObjectOfType<RFCPuzzleManager>();

        string backDir = "";
        Task roll = Task.CompletedTask;
        if (key == 'W' && dieManager.currentPosn.x > 1)
        {
            dieManager.UpdateDie("W");
            roll = AssembleASYNC(Vector3.left);
            backDir = "E";
        }
        else if (key=='E' && dieManager.currentPosn.x < boardManager.boardWidth)
        {
            dieManager.UpdateDie("E");
            roll = AssembleASYNC(Vector3.right);
            backDir = "W";
        }
        else if (key=='N' && dieManager.currentPosn.y < boardManager.boardHeight)
        {
            dieManager.UpdateDie("N");
            roll = AssembleASYNC(Vector3.forward);
            backDir = "S";
        }
        else if (key=='S' && dieManager.currentPosn.y > 1)
        {
            dieManager.UpdateDie("S");
            roll = AssembleASYNC(Vector3.back);
            backDir = "N";
        }

        if (dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel)
        {
            if (!(boardManager.startPosn == boardManager.endPosn && dieManager.topLabel != boardManager.endLabel && dieManager.moveCount == 0))
            {
                moveBack = true;
                dieManager.UpdateDie(backDir);
            }
        }
        // moveBack, set above, is read after the forward steps, so the reverse roll is part of the
        // awaited task.
        await roll;
    }

    private async Task AssembleASYNC(Vector3 dir)
    {
        
        Vector3 anchor = transform.position + (Vector3.down + dir) * .5f;
        Vector3 axis = Vector3.Cross(Vector3.up, dir);

        await RollASYNC(anchor, axis, dir);
    }

    /// <summary>
    /// Uses the same stepping as Roll with 10 ms delays, and leaves isMoving to the caller.
    /// </summary>
    private async Task RollASYNC(Vector3 anchor, Vector3 axis, Vector3 dir)
    {
        for (int i = 0; i < 90/rollSpeed; i++)
        {
            transform.RotateAround(anchor, axis, rollSpeed);
            await Task.Delay(10);
        }
        if (moveBack) {
            moveBack = false;
            await AssembleASYNC(dir * -1);
        }
    }
}
