/*
 * Plans and encodes die routes on a grid as strings of the compass letters N, S, E and W, with
 * runs written as (moves){count}. SRC is the entry point: MapToQuad1 mirrors the board so the goal
 * lies east and north of the start, a Handle method picked by the case number l builds the route,
 * and ConvGPS mirrors the letters back. Handle3 and Handle4 try a short east or west run plus one
 * north or south step, finish through SRCReduction with case 1 or 6, and keep the candidate whose
 * expansion by InterpretGPS is shortest. Counts like {X-3} are resolved against the full
 * start-to-goal distances, and the marker "F" means a helper found no route.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every method is static and works only on its arguments; the opposite table is the only shared
/// data, and nothing writes to it.
/// </summary>
public class GPSManager : MonoBehaviour
{
    /// <summary>
    /// Maps each compass letter to its reverse so DynamicFormatGPS can cancel a move followed by
    /// its undo. Indexing it with any other character throws KeyNotFoundException.
    /// </summary>
    static public Dictionary<char, char> opposite = new Dictionary<char, char>
    {
        {'N', 'S'},
        {'S', 'N'},
        {'E', 'W'},
        {'W', 'E'}
    };

    // Converts GPS string to formatted string meant for the GPS TEXT
    static public string FormatGPS(string gps)
    {
        // Run-length compresses a plain route: runs of four or more equal characters become
        // (c){k}, and shorter runs are copied as they are. For example, "ENNNNN" gives "E(N){5}",
        // while "ENNN" stays unchanged.
        string finalString = "";

        int ind = 0;
        while (ind < gps.Length) // ENNNNN
        {
            int numRep = 0;

            // Counts how many characters from ind onward equal gps[ind]. numRep is at least 1, so
            // ind advances on every pass and the loop ends.
            while (ind + numRep < gps.Length && gps[ind + numRep] == gps[ind])
            {
                numRep++;
            }

            if (numRep < 4) // If there are only 3 repetitions or less, don't compress and just add to final string
            {
                for (int i = 0; i < numRep; i++)
                {
                    finalString += gps[ind].ToString();
                }
            }
            else
            {
                finalString += "(" + gps[ind] + "){" + Convert.ToString(numRep) + "}";
            }

            ind += numRep;
        }

        return finalString;
    }

    // Formats the GPS String based on what you just entered
    static public string DynamicFormatGPS(string gps)
    {
        // if last and second last are, opposites, degenerate
        if (gps.Length >= 2 && opposite[gps[gps.Length - 1]] == gps[gps.Length - 2])
        {
            // For example, "ENS" becomes "E". The last character must be one of N, S, E or W for
            // the lookup. A '}' in second-to-last place never matches a letter, so bracket groups
            // fall through to the merging below.
            return gps.Remove(gps.Length - 2, 2);
        }

        int N = gps.Length;
        // With fewer than two characters there is no earlier group to merge the new letter into.
        if (N <= 1)
        {
            return gps;
        }

        char last = gps[N - 1];
        string numString = "";

        // Dynamically update
        if (gps[N - 2] == '}')
        {
            // Walks left from the closing brace to '{', prepending each digit so numString reads
            // in order; ind ends on the '{'. In "(N){12}N", numString becomes "12".
            int ind = N - 2;
            while (gps[ind] != '{')
            {
                if (gps[ind] != '}')
                {
                    numString = gps[ind] + numString;
                }

                ind--;
            }

            // In a group "(c){k}", the letter c sits two places before '{'. A matching new letter
            // is absorbed into the count, so "(N){4}N" becomes "(N){5}".
            if (gps[ind - 2] == last)
            {
                gps = gps.Remove(gps.Length - 1);
                numString = Convert.ToString(int.Parse(numString) + 1);
                // After the last letter is removed the string is N - 1 long, so Substring(N - 2)
                // is just the closing brace. The prefix keeps everything up to and including '{'.
                gps = gps.Substring(0, ind + 1) + numString + gps.Substring(N - 2);
            }
            else if (gps[ind - 2] == opposite[last])
            {
                // An opposite letter undoes one repeat: "E(N){4}S" becomes "E(N){3}". The group
                // stays in bracket form even below four.
                gps = gps.Remove(gps.Length - 1);
                numString = Convert.ToString(int.Parse(numString) - 1);
                if (numString == "0")
                {
                    // At zero the whole group is dropped. ind - 3 is the position of '(', so the
                    // cut keeps only what came before the group.
                    gps = gps.Substring(0, ind - 3);
                }
                else
                {
                    gps = gps.Substring(0, ind + 1) + numString + gps.Substring(N - 2);
                }
            }
        }
        // If the second-to-last character is not '}', or the new letter is neither the group
        // letter nor its opposite, the string comes back unchanged.
        return gps;
    }

    /// <summary>
    /// Expands a compressed route into plain letters. Text inside (...) is the unit to repeat.
    /// Inside {...} the count is either a plain number, or X or Y followed by +k or -k, where X and
    /// Y stand for deltaX and deltaY. The count is base + sign * k, so with deltaX 2, "N(E){X+3}S"
    /// gives "NEEEEES". A count of zero or less adds nothing.
    /// </summary>
    static public string InterpretGPS(string gps, int deltaX, int deltaY) 
    {
        bool inPar = false;
        bool inCurly = false;
        int repeat = 0;
        int sign = 0;
        string currMove = "";
        // numCheck stays true while the next character in braces may still pick X, Y or a first
        // digit. A sign or a digit clears it, so the digits that follow go to strRepeat.
        bool numCheck = true;

        string strRepeat = "0";
        string strRelative = "0";

        string res = "";

        foreach (char s in gps) 
        {

            if (s == '(') 
            {
                inPar = true;
            }
            else if (s == ')') 
            {
                inPar = false;
            }
            else if (s == '{') 
            {
                inCurly = true;
                numCheck = true;
            }
            else if (s == '}') 
            {
                inCurly = false;

                // Combines the base (deltaX, deltaY or 0) with the signed offset, then appends
                // currMove that many times.
                repeat = int.Parse(strRelative) + sign * int.Parse(strRepeat);
                
                for (int i = 0; i < repeat; i++) 
                {
                    res += currMove;
                }

                // Clears the group state so the next (...){...} group starts fresh.
                strRepeat = "";
                sign = 0;
                strRelative = "";
                repeat = 0;
                currMove = "";
                numCheck = true;
            }
            else if (s =='+') 
            {
                // A sign switches the braces to offset mode; later digits are collected in
                // strRepeat.
                sign = 1;
                numCheck = false;
            }
            else if (s == '-') 
            {
                sign = -1;
                numCheck = false;
            }
            else if (inPar) 
            {
                currMove += s;
            }
            else if (inCurly && numCheck) {
                if (s == 'Y') 
                {
                    strRelative = Convert.ToString(deltaY);
                }
                else if (s == 'X')
                {
                    strRelative = Convert.ToString(deltaX);
                }
                else 
                {
                    // A bare first digit starts a plain count: base 0, sign +1, and the digit
                    // begins strRepeat.
                    strRelative = "0";
                    sign = 1;
                    numCheck = false;

                    strRepeat += s;
                }
            }
            else if (inCurly && !numCheck)  
            {
                strRepeat += s;
            }
            else 
            {
                // Letters outside any group are copied as single moves.
                res += s;
            }

        }

        return res;
    }

    static public int NumOfMoves(string gps, int deltaX, int deltaY) 
    {
        // The move count is the length of the expanded route, with X and Y counts resolved against
        // deltaX and deltaY.
        return InterpretGPS(gps, deltaX, deltaY).Length;
    }

    /// <summary>
    /// x is bounded by n and y by m, from 1 upward, as the checks in Handle3 and Handle4 show. A
    /// case number outside 1 to 6 leaves GPS empty, so the result is "".
    /// </summary>
    static public string SRC(int m, int n, int xi, int yi, int xf, int yf, int l) 
    {
        int[] mapped = MapToQuad1(m, n, xi, yi, xf, yf, l);

        xi = mapped[0];
        yi = mapped[1];
        xf = mapped[2];
        yf = mapped[3];
        l = mapped[4];
        int[] q = {mapped[5], mapped[6]};

        string GPS = "";

        if (l == 1) 
        {
            // Cases 1 and 6 start with zero offsets, because no prefix has been walked yet and X
            // and Y equal the remaining distances.
            GPS = Handle1(m, n, xi, yi, xf, yf, 0, 0);
        }
        else if (l == 2) 
        {
            GPS = Handle2(m, n, xi, yi, xf, yf);
        }
        else if (l == 3) 
        {
            GPS = Handle3(m, n, xi, yi, xf, yf);
        }
        else if (l == 4) 
        {
            GPS = Handle4(m, n, xi, yi, xf, yf);
        }
        else if (l == 5) 
        {
            GPS = Handle5(m, n, xi, yi, xf, yf);
        }
        else if (l == 6) 
        {
            GPS = Handle6(m, n, xi, yi, xf, yf, 0, 0);
        }

        return ConvGPS(q, GPS);
    }

    /// <summary>
    /// Mirrors whichever axes run backwards so the goal ends up at or east and north of the start.
    /// A mirrored x becomes n - x + 1; with n = 5, a start of 4 and a goal of 2 become 2 and 4.
    /// Mirroring x swaps cases 2 and 5, and mirroring y swaps cases 3 and 4. The result holds start
    /// x, start y, goal x, goal y, the case, and then the two flip flags.
    /// </summary>
    static private int[] MapToQuad1(int m, int n, int xi, int yi, int xf, int yf, int l) 
    {
        int[] q = {0, 0};
        int lAdjust = l;
        
        if (xf < xi) 
        {
            q[0] = 1;
            if (l == 2) 
            {
                lAdjust = 5;
            }
            else if (l == 5) 
            {
                lAdjust = 2;
            }
        }
        
        if (yf < yi) 
        {
            q[1] = 1;
            if (l == 3) 
            {
                lAdjust = 4;
            }
            else if (l == 4) 
            {
                lAdjust = 3;
            }
        }

        int[] res = {q[0] == 1 ? n - xi + 1 : xi, q[1] == 1 ? m - yi + 1 : yi, q[0] == 1 ? n - xf + 1 : xf, q[1] == 1 ? m - yf + 1 : yf, lAdjust, q[0], q[1]};
            
        return res;
    }

    /// <summary>
    /// Undoes MapToQuad1 on the letters. X and Y counts are left alone, because they stand for
    /// distances, which mirroring does not change.
    /// </summary>
    static private string ConvGPS(int[] q, string GPS) 
    {
        if (q[0] == 1) 
        {
            GPS = SwapChars(GPS, 'E', 'W');
        }

        if (q[1] == 1) 
        {
            GPS = SwapChars(GPS, 'N', 'S');
        }

        return GPS;
    }

    /// <summary>
    /// Swaps every c1 with c2 and every c2 with c1 in a single pass. All other characters,
    /// including brackets, digits and "F", pass through unchanged.
    /// </summary>
    static private string SwapChars(string str, char c1, char c2) 
    {
        string newStr = "";

        foreach (char s in str) 
        {
            if (s == c1) 
            {
                newStr += c2;
            }
            else if (s == c2) 
            {
                newStr += c1;
            }
            else 
            {
                newStr += s;
            }
        }

        return newStr;
    }

    /// <summary>
    /// Reflects a route across the diagonal: X and Y counts trade places, N trades with E, and S
    /// with W. Handle2, Handle5, Small1 and Small6 use it to solve a transposed board and map the
    /// answer back.
    /// </summary>
    static private string DiagRefl(string str) 
    {
        return SwapChars(SwapChars(SwapChars(str, 'X', 'Y'), 'N', 'E'), 'S', 'W');
    }

    static private string Handle2(int m, int n, int xi, int yi, int xf, int yf) 
    {
        // Case 2 is solved as case 3 on the transposed board: width and height swap, and each
        // point swaps its x and y.
        return DiagRefl(Handle3(n, m, yi, xi, yf, xf));
    }

    static private string Handle5(int m, int n, int xi, int yi, int xf, int yf) 
    {
        // Case 5 is solved as case 4 on the transposed board.
        return DiagRefl(Handle4(n, m, yi, xi, yf, xf));
    }

    /// <summary>
    /// Finishes a route from the square (xr, yr) that a prefix reached; only cases 1 and 6 are
    /// handled, and any other case gives "". deltax and deltay are the prefix's offsets. They flip
    /// sign with the mirrored axis so that relative counts in the result still resolve against the
    /// original X and Y.
    /// </summary>
    static private string SRCReduction(int m, int n, int xr, int yr, int xf, int yf, int l, int deltax, int deltay) 
    {
        int[] mapped = MapToQuad1(m, n, xr, yr, xf, yf, l);

        xr = mapped[0];
        yr = mapped[1];
        xf = mapped[2];
        yf = mapped[3];
        l = mapped[4];
        int[] q = {mapped[5], mapped[6]};

        if (q[0] == 1) 
        {
            deltax *= -1;
        }
        if (q[1] == 1) 
        {
            deltay *= -1;
        }

        string GPS = "";

        if (l == 1) 
        {
            GPS = Handle1(m, n, xr, yr, xf, yf, deltax, deltay);
        }
        else if (l == 6) 
        {
            GPS = Handle6(m, n, xr, yr, xf, yf, deltax, deltay);
        }

        return ConvGPS(q, GPS);
    }

    static private string Handle3(int m, int n, int xi, int yi, int xf, int yf) 
    {
        // (E)NX
        // (E)NXS
        // (W)NX
        // (W)NXS

        // x + l, y + 1
        // x + l, y - 1
        // x - l, y + 1
        // x - l, y - 1

        string shortestGPS = "";
        
        // Tries every run length l from 0 to 3 in each of the four shapes and keeps the shortest
        // full expansion. Because the comparison is strict, a tie keeps the earlier candidate.
        int minMove = int.MaxValue;
        for (int l = 0; l < 4; l++) 
        {
            // case 1
            int deltax = Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi + l)));
            int dir = 1;
            // After a north step the rest is solved as case 1, and after a south step as case 6;
            // dir is that step's y offset. The rest is computed before the bounds tests, so an
            // off-board square only drops the candidate afterwards.
            string subGPS = SRCReduction(m, n, xi + l, yi + 1, xf, yf, 1, deltax, dir);

            // A candidate counts only if the rest did not fail, the intermediate square is on the
            // board, and ValidPrefix accepts the run.
            if (subGPS != "F" && xi + l <= n && yi + 1 <= m && ValidPrefix(m, n, xi, yi, xi + l, yi + 1, xf, yf, 3)) 
            {
                // The cost is the expanded rest, resolved with the full start-to-goal distances,
                // plus l run moves and the one step.
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    // An empty rest means the prefix already ends on the goal, so the cost is just
                    // l + 1.
                    if (subGPS == "") 
                    {
                        shortestGPS = "(E){" + l.ToString() + "}N";
                        minMove = l + 1;
                    }
                    else 
                    {
                        shortestGPS = "(E){" + l.ToString() + "}N" + subGPS;
                        minMove = currMove;
                    }
                }
            }

            // case 2
            deltax = Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi + l)));
            dir = -1;
            subGPS = SRCReduction(m, n, xi + l, yi - 1, xf, yf, 6, deltax, dir);

            if (subGPS != "F" && xi + l <= n && yi - 1 > 0 && ValidPrefix(m, n, xi, yi, xi + l, yi - 1, xf, yf, 3)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(E){" + l.ToString() + "}S" + subGPS;
                    minMove = currMove;
                }
            }

            // Case 3
            deltax = -Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi - l)));
            dir = 1;
            subGPS = SRCReduction(m, n, xi - l, yi + 1, xf, yf, 1, deltax, dir);

            if (subGPS != "F" && xi - l > 0 && yi + 1 <= m && ValidPrefix(m, n, xi, yi, xi - l, yi + 1, xf, yf, 3)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    if (subGPS == "") 
                    {
                        shortestGPS = "(W){" + l.ToString() + "}N";
                        minMove = l + 1;
                    }
                    else {
                        shortestGPS = "(W){" + l.ToString() + "}N" + subGPS;
                        minMove = currMove;

                    }
                }
            }

            // Case 4
            deltax = -Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi - l)));
            dir = -1;
            subGPS = SRCReduction(m, n, xi - l, yi - 1, xf, yf, 6, deltax, dir);

            if (subGPS != "F" && xi - l > 0 && yi - 1 > 0 && ValidPrefix(m, n, xi, yi, xi - l, yi - 1, xf, yf, 3)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(W){" + l.ToString() + "}S" + subGPS;
                    minMove = currMove;

                }
            }
        }

        return shortestGPS;
    }

    static private string Handle4(int m, int n, int xi, int yi, int xf, int yf) 
    {
        // Runs the same search as Handle3 with the case pairing reversed: a north step continues
        // as case 6 and a south step as case 1. Every accepted candidate, not only the best, is
        // also written to the Unity console.
        string shortestGPS = "";
        
        int minMove = int.MaxValue;
        for (int l = 0; l < 4; l++) 
        {
            // case 1
            int deltax = Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi + l)));
            int dir = 1;
            string subGPS = SRCReduction(m, n, xi + l, yi + 1, xf, yf, 6, deltax, dir);

            if (subGPS != "F" && xi + l <= n && yi + 1 <= m && ValidPrefix(m, n, xi, yi, xi + l, yi + 1, xf, yf, 4)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(E){" + l.ToString() + "}N" + subGPS;
                    minMove = currMove;
                }

                Debug.Log("(E){" + l.ToString() + "}N" + subGPS);
            }

            // case 2
            deltax = Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi + l)));
            dir = -1;
            subGPS = SRCReduction(m, n, xi + l, yi - 1, xf, yf, 1, deltax, dir);

            if (subGPS != "F" && xi + l <= n && yi - 1 > 0 && ValidPrefix(m, n, xi, yi, xi + l, yi - 1, xf, yf, 4)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(E){" + l.ToString() + "}S" + subGPS;
                    minMove = currMove;
                }

                Debug.Log("(E){" + l.ToString() + "}S" + subGPS);
            }

            // Case 3
            deltax = -Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi - l)));
            dir = 1;
            subGPS = SRCReduction(m, n, xi - l, yi + 1, xf, yf, 6, deltax, dir);

            if (subGPS != "F" && xi - l > 0 && yi + 1 <= m && ValidPrefix(m, n, xi, yi, xi - l, yi + 1, xf, yf, 4)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(W){" + l.ToString() + "}N" + subGPS;
                    minMove = currMove;

                }

                Debug.Log("(W){" + l.ToString() + "}N" + subGPS);
            }

            // Case 4
            deltax = -Mathf.Abs(Mathf.Abs(xf - xi) - Mathf.Abs(xf - (xi - l)));
            dir = -1;
            subGPS = SRCReduction(m, n, xi - l, yi - 1, xf, yf, 1, deltax, dir);

            if (subGPS != "F" && xi - l > 0 && yi - 1 > 0 && ValidPrefix(m, n, xi, yi, xi - l, yi - 1, xf, yf, 4)) 
            {
                int currMove = NumOfMoves(subGPS, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)) + l + 1;
                if (currMove < minMove)
                {
                    shortestGPS = "(W){" + l.ToString() + "}S" + subGPS;
                    minMove = currMove;

                }
                Debug.Log("(W){" + l.ToString() + "}S" + subGPS);
            }
        }

        return shortestGPS;
    }

    /// <summary>
    /// Rejects an intermediate square beyond the right or top edge. It also rejects a run whose
    /// goal lies on the start row between xi and xr, because the run would cross the goal square,
    /// where PlayerController sends the die back unless the top label matches.
    /// </summary>
    static private bool ValidPrefix(int m, int n, int xi, int yi, int xr, int yr, int xf, int yf, int l)
    {
        if (xr > n || yr > m)
        {
            return false;
        }

        if (xf == xr && yf == yr) 
        {
            // A prefix that lands exactly on the goal after a north step in case 3, or a south
            // step in case 4, is accepted at once.
            if ((yr - yi == 1 && l == 3) || (yr - yi == -1 && l == 4))
            {
                return true;
            }
        }

        if (xf >= xi && xf <= xr && yi == yf)
        {
            return false;
        }

        return true;
    }

    static private string Handle1(int m, int n, int xr, int yr, int xf, int yf, int deltax, int deltay) 
    {
        // dxPrime and dyPrime are the distances left from (xr, yr). When both exceed 1, the
        // general template fits; otherwise Small1 picks a special shape.
        int dxPrime = Mathf.Abs(xf - xr);
        int dyPrime = Mathf.Abs(yf - yr);

        if (dxPrime > 1 && dyPrime > 1) 
        {
            return Large1(deltax, deltay);
        }

        return Small1(m, n, xr, yr, xf, yf, dxPrime, dyPrime, deltax, deltay);
    }

    static private string Handle6(int m, int n, int xr, int yr, int xf, int yf, int deltax, int deltay) 
    {
        int dxPrime = Mathf.Abs(xf - xr);
        int dyPrime = Mathf.Abs(yf - yr);
        // Case 6 needs more room for its templates: one distance above 3 and the other above 1.
        if ((dxPrime > 3 && dyPrime > 1) || (dxPrime > 1 && dyPrime > 3)) 
        {
            return Large6(dxPrime, dyPrime, deltax, deltay);
        }

        return Small6(m, n, xr, yr, xf, yf, dxPrime, dyPrime, deltax, deltay);
    }

    /// <summary>
    /// Picks the sign so that X or Y, followed by this sign and |delta + num|, always evaluates to
    /// X - delta - num. With delta = -3 and num = 2 it returns '+', which gives X+1.
    /// </summary>
    static private char OpString(int delta, int num) 
    {
        if (delta + num <= 0)
        {
            return '+';
        }

        return '-';
    }

    static private string Large1(int deltax, int deltay) 
    {
        char opx = OpString(deltax, 2);
        char opy = OpString(deltay, 2);

        // For example, with dx' = 5, dy' = 4 and zero offsets this gives N, EEE, N, E, NN, E. That
        // is 9 moves: exactly 5 east and 4 north.
        return "N(E){X" + opx + Mathf.Abs(deltax + 2) + "}NE(N){Y" + opy + Mathf.Abs(deltay + 2) + "}E";
    }

    /// <summary>
    /// Each template uses exactly dx' east and dy' north letters. The first needs dy' &gt; 3 and
    /// the second needs dx' &gt; 3. Handle6 calls this only when one of those holds, so the throw
    /// marks input outside that contract.
    /// </summary>
    static private string Large6(int dxPrime, int dyPrime, int deltax, int deltay) 
    {
        if (dxPrime > 1 && dyPrime > 3) 
        {
            char opx = OpString(deltax, 2);
            char opy = OpString(deltay, 4);
            return "NNE(N){Y" + opy + Mathf.Abs(deltay + 4) + "}EN(E){X" + opx + Mathf.Abs(deltax + 2) + "}N";
        }
        else if (dxPrime > 3 && dyPrime > 1) 
        {
            char opx = OpString(deltax, 4);
            char opy = OpString(deltay, 2);
            return "EEN(E){X" + opx + Mathf.Abs(deltax + 4) + "}NE(N){Y" + opy + Mathf.Abs(deltay + 2) + "}E";
        }

        throw new Exception("Large6 error");
    }

    static private string Small1(int m, int n, int xr, int yr, int xf, int yf, int dxPrime, int dyPrime, int deltax, int deltay) 
    {
        // Swapping axes makes dx' at least dy' in every later branch. Handle1 sends only cases
        // where one distance is at most 1, so dy' is then 0 or 1 and the throw is not reached from
        // there.
        if (dyPrime > dxPrime) 
        {
            return DiagRefl(Small1(n, m, yr, xr, yf, xf, dyPrime, dxPrime, deltay, deltax));
        }
        else if (dxPrime == 0 && dyPrime == 0) 
        {
            // The die is already on the goal, so case 1 needs no further moves.
            return "";
        }
        else if (dxPrime % 4 == 0)
        {
            char opx = OpString(deltax, 1);
            char opy = OpString(deltay, 0);
            // When dx' is a multiple of 4, the direct route works: dx' - 1 east, dy' north, then
            // one final east.
            return "(E){X" + opx + Mathf.Abs(deltax + 1) + "}(N){Y" + opy + Mathf.Abs(deltay) + "}E";
        }
        else if (dyPrime == 0) 
        {
            // On the same row at other widths, the route detours one row up, runs dx' east and
            // comes back down, for dx' + 2 moves. It uses the row below if the goal is on the top
            // row, and fails on a one-row board.
            if (yf < m)
            {
                char opx = OpString(deltax, 0);
                return "N(E){X" + opx + Mathf.Abs(deltax) + "}S";
            }
            else if (yr > 1)
            {
                char opx = OpString(deltax, 0);
                return "S(E){X" + opx + Mathf.Abs(deltax) + "}N";
            }

            return "F";
        }
        else if (dyPrime == 1) 
        {
            return Small1Case5(m, n, xr, yr, xf, yf, dxPrime, dyPrime, deltax, deltay);
        }

        throw new Exception("Small1 error");
    }

    static private string Small1Case5(int m, int n, int xr, int yr, int xf, int yf, int dxPrime, int dyPrime, int deltax, int deltay) 
    {
        // Here dy' is 1. For dx' = 6 with zero offsets this gives N, EE, S, E, N, EEE: 6 east and
        // net 1 north in 8 moves.
        if (dxPrime > 3) 
        {
            char opx = OpString(deltax, 4);
            return "N(E){X" + opx  + Mathf.Abs(deltax + 4) + "}SENEEE";
        }
        else if (dxPrime == 2 || dxPrime == 3) 
        {
            // For dx' of 2 or 3, the shape depends on whether there is a row above the goal or a
            // row below the start.
            if (yf < m)
            {
                char opx = OpString(deltax, 2);
                return "N(E){X" + opx + Mathf.Abs(deltax + 2) + "}NESE";
            }

            if (yr > 1)
            {
                char opx = OpString(deltax, 2);
                return "ESEN(E){X" + opx + Mathf.Abs(deltax + 2) + "}N";
            }

            char opx1 = OpString(deltax, 0);
            return "ENWS(E){X" + opx1 + Mathf.Abs(deltax) + "}N";
        }
        else if (dxPrime == 1) 
        {            
            // For dx' = 1, four fixed loops are tried in turn, each needing room below, to the
            // west, above or to the east; "F" is returned only when none fits.
            if (yr > 1)
            {
                return "SENWNE";
            }
            
            if (xr > 1)
            {
                return "WNESEN";
            }

            // This loop climbs two rows above the start, and yf = yr + 1, so it needs yf < m - 1.
            if (yf < m - 1)
            {
                return "NNENWSES";
            }

            if (xf < n - 1)
            {
                return "EENESWNW";
            }

            return "F";
        }

        throw new Exception("Small1Case5 error");
    }

    static private string Small6(int m, int n, int xr, int yr, int xf, int yf, int dxPrime, int dyPrime, int deltax, int deltay) 
    {
        // This is the case 6 counterpart of Small1 and uses the same transpose. Ending on the
        // start square is impossible here, and the direct template applies when dx' leaves
        // remainder 2 modulo 4.
        if (dyPrime > dxPrime) 
        {
            return DiagRefl(Small6(n, m, yr, xr, yf, xf, dyPrime, dxPrime, deltay, deltax));
        }
        else if (dxPrime == 0 && dyPrime == 0) 
        {
            return "F";
        }
        else if (dxPrime % 4 == 2)
        {
            char opx = OpString(deltax, 1);
            char opy = OpString(deltay, 0);
            return "(E){X" + opx + Mathf.Abs(deltax + 1) + "}(N){Y" + opy + Mathf.Abs(deltay) + "}E";
        }
        else if (dyPrime == 0) 
        {
            return Small6Case4(m, n, xr, yr, xf, yf, dxPrime, dyPrime, deltax, deltay);
        }
        else if (dyPrime == 1)
        {
            return Small6Case5(m, n, xr, yr, xf, yf, dxPrime, dyPrime, deltax, deltay);
        }
        else if (dyPrime == 2) 
        {
            // Handle6 sends a dy' of 2 or 3 here only when dx' is at most 3. Since dx' = 2 was
            // already taken by the mod-4 branch, both fixed shapes assume dx' = 3; "NENESENN" has
            // 3 east and net 3 north.
            char opx = OpString(deltax, 0);
            return "N(E){X" + opx + Mathf.Abs(deltax) + "}N";
        }
        else if (dyPrime == 3) 
        {
            return "NENESENN";
        }

        throw new Exception("Small6 error");
    }

    static private string Small6Case4(int m, int n, int xr, int yr, int xf, int yf, int dxPrime, int dyPrime, int deltax, int deltay) 
    {
        // With a single row there is no row to detour through, so every shape fails.
        if (m == 1) 
        {
            return "F";
        }
        // The route loops through the row above, or else the row below, and spends the last two
        // east moves after returning.
        if (dxPrime > 1 && yf < m) 
        {
            char opx = OpString(deltax, 2);
            return "N(E){X" + opx + Mathf.Abs(deltax + 2) + "}SEE"; 
        }
        else if (dxPrime > 1 && yr > 1) 
        {
            char opx = OpString(deltax, 2);
            return "S(E){X" + opx + Mathf.Abs(deltax + 2) + "}NEE";
        }
        else if (dxPrime == 1) 
        {
            // For dx' = 1, the loops are tried in order: a free column west of the start, two free
            // rows above or below, then two free columns east.
            if (xr > 1 && yr < m)
            {
                return "NWSEE";
            }

            if (xr > 1 && yr > 1)
            {
                return "SWNEE";
            }

            if (yf < m - 1)
            {
                return "NENWSSE";
            }

            if (yr > 2)
            {
                return "SESWNNE";
            }

            if (xr < n - 1)
            {
                if (yr < m && xf < n - 1)
                {
                    return "NEEESWW";
                }

                if (yr > 1 && xf < n - 1)
                {
                    return "SEEENWW";
                }

                if (xr > 1 && yr > 1)
                {
                    return "SWNESEENW";
                }

                return "F";
            }
            
            return "F";
        }

        throw new Exception("Small6Case4 error");
    }

    static private string Small6Case5(int m, int n, int xr, int yr, int xf, int yf, int dxPrime, int dyPrime, int deltax, int deltay)
    {
        // The route makes a small loop first, then runs dx' - 2 east, then steps north once; this
        // yields dx' east and net 1 north.
        if (dxPrime > 1) 
        {
            char opx = OpString(deltax, 2);
            return "ENES(E){X" + opx + Mathf.Abs(deltax + 2) + "}N";
        }
        else if (dxPrime == 1) 
        {
            // For dx' = 1, four fixed loops are tried, each needing room below, to the west, above
            // or to the east as tested.
            if (yr > 1)
            {
                return "ESWNEN";
            }

            if (xr > 1)
            {
                return "NWSENE";
            }

            if (yf < m - 2)
            {
                return "NNNESWSE";
            }

            if (xf < n - 2)
            {
                return "EEENWSWN";
            }

            return "F";
        }

        throw new Exception("Small6Case5 error");
    }
}
