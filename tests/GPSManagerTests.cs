/*
 * Unit tests of the route helpers and the die's label arithmetic. The first test tries every board
 * up to 5 by 5 with every start, end and label. For each it gets a route from SRC, expands it with
 * InterpretGPS and rolls one die component along it with UpdateDie. It checks that each step stays
 * on the board and that the last step lands on the end with the label on top. The other tests pin
 * the string formats with fixed examples.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GPSManagerTests
{
    [Fact]
    public void SrcRoutesStayOnTheBoardAndEndOnTheEndWithTheLabelOnTop()
    {
        // Kept so the finally block can put the log back even when an assertion throws mid-loop.
        TextWriter log = Console.Error;
        Console.SetError(TextWriter.Null); // SRC logs every route it weighs
        // One die serves every case; its square, faces and route are reset before each roll-out.
        RFCDieManager die = new GameObject("Die").AddComponent<RFCDieManager>();
        try
        {
            for (int m = 1; m <= 5; m++)
            for (int n = 1; n <= 5; n++)
            for (int start = 0; start < m * n; start++)
            for (int end = 0; end < m * n; end++)
            for (int label = 1; label <= 6; label++)
            {
                // Squares are numbered row by row from 0, then made 1-based: on a 2 by 3 board,
                // square 4 is x = 4 % 3 + 1 = 2, y = 4 / 3 + 1 = 2.
                int xi = start % n + 1, yi = start / n + 1, xf = end % n + 1, yf = end / n + 1;
                string gps = GPSManager.SRC(m, n, xi, yi, xf, yf, label);
                // Cases with the same start and end, or with an "F" or empty answer, are skipped
                // without rolling.
                if (start == end || gps == "F" || gps == "")
                {
                    continue;
                }
                die.currentPosn = new Vector2Int(xi, yi);
                // The die always starts with 1 on top, 3 south and 5 east, whatever label the
                // route was asked for.
                die.topLabel = 1;
                die.southLabel = 3;
                die.eastLabel = 5;
                die.userGPS = "";
                // The distances are passed as absolute values so that relative repeats such as
                // {X+1} expand for this pair of squares.
                foreach (char move in GPSManager.InterpretGPS(gps, Mathf.Abs(xf - xi), Mathf.Abs(yf - yi)))
                {
                    die.UpdateDie(move.ToString());
                    Assert.True(die.currentPosn.x >= 1 && die.currentPosn.x <= n && die.currentPosn.y >= 1 && die.currentPosn.y <= m, $"{m}x{n} ({xi},{yi})->({xf},{yf}) {label}: {gps}");
                }
                Assert.Equal((new Vector2Int(xf, yf), label), (die.currentPosn, die.topLabel));
            }
        }
        finally
        {
            Console.SetError(log);
        }
    }

    [Fact]
    public void FormatGpsCompressesRunsOfFourOrMore()
    {
        Assert.Equal("E(N){5}", GPSManager.FormatGPS("ENNNNN"));
        // Three N stay spelled out; only the run of four S is compressed.
        Assert.Equal("ENNNW(S){4}", GPSManager.FormatGPS("ENNNWSSSS"));
    }

    [Fact]
    public void InterpretGpsRepeatsRelativeToTheDistanceOrPlainly()
    {
        // With X = 2, {X+1} repeats E three times; this pattern does not use Y.
        Assert.Equal("NEEES", GPSManager.InterpretGPS("N(E){X+1}S", 2, 0));
        Assert.Equal("NNNE", GPSManager.InterpretGPS("(N){Y-1}E", 0, 4));
        // A plain count ignores both distances.
        Assert.Equal("EEEN", GPSManager.InterpretGPS("(E){3}N", 5, 5));
    }

    [Fact]
    public void DynamicFormatGpsCancelsOppositesAndGrowsOrShrinksRuns()
    {
        Assert.Equal("E", GPSManager.DynamicFormatGPS("ENS"));
        // An N after a run of four grows it to five; an S shrinks it to three; a run of one
        // cancelled by its opposite disappears.
        Assert.Equal("E(N){5}", GPSManager.DynamicFormatGPS("E(N){4}N"));
        Assert.Equal("E(N){3}", GPSManager.DynamicFormatGPS("E(N){4}S"));
        Assert.Equal("E", GPSManager.DynamicFormatGPS("E(N){1}S"));
        Assert.Equal("EN", GPSManager.DynamicFormatGPS("EN"));
    }

    [Fact]
    public void GetCorrespondingLabelNamesTheFaceHoldingTheLabel()
    {
        int[] face = { 0, 3, 1, 5, 2, 6, 4 }; // top 2, east 3, south 1
        for (int label = 1; label <= 6; label++)
        {
            Assert.Equal(face[label], DieManager.GetCorrespondingLabel(2, 3, 1, label));
        }
        // Assert.Throws matches the exact type, so this label past 6 must throw a plain Exception.
        Assert.Throws<Exception>(() => DieManager.GetCorrespondingLabel(2, 3, 1, 7));
    }
}
