/*
 * Exercises the Quad number type and number formatting from a scene, also in edit mode. Each
 * Update shows a steadily growing value in Label and applies the chosen notation. It then logs
 * QuadToParse formatted, along with the result of its round trip through a leaderboard integer.
 * The private helpers hold separate checks for formatting past the double range, Quad.Pow against
 * Math.Pow, formatting near 9000, and player stat changes.
 */
using System.Diagnostics;
using UnityEngine;

[ExecuteInEditMode]
public class Test : MonoBehaviour
{
    public string QuadToParse;
    public double DoubleValue;
    public double Exponent;

    public int Iterations;

    public NUMBER_FORMAT_NOTATION NumberFormatNotation;

    Quadruple.Quad parsedQuad;

    public UILabel Label;

    Quadruple.Quad num = 0.1f;

    /// <summary>
    /// This overwrites any value set in the inspector each time the component wakes, so parsing
    /// starts from "0".
    /// </summary>
    void Awake()
    {
        QuadToParse = "0";
    }

    void Update ()
    {
        Label.text = NumberFormatting.MegaFormat(num);
        // The value grows geometrically (0.1, 0.15, 0.225 and so on), and each value is displayed
        // before it is multiplied.
        num *= 1.5f;
        NumberFormatting.NumberFormatNotation = NumberFormatNotation;
        // The notation is set and Init is re-run every frame, before quad is formatted.
        NumberFormatting.Init();
        Quadruple.Quad quad = Quadruple.Quad.Parse(QuadToParse);

        UnityEngine.Debug.LogFormat(">>> megaformat: {0}", NumberFormatting.MegaFormat(quad));
        // Converting to the leaderboard integer and back logs the round-tripped value for
        // comparison with the direct format above.
        int leaderboardValue = SBUtils.LeaderboardValueFromQuad(quad);
        UnityEngine.Debug.LogFormat("leaderboard value: {0}", leaderboardValue);
        Quadruple.Quad quadFromLeaderboard = SBUtils.QuadFromLeaderboardValue(leaderboardValue);
        UnityEngine.Debug.LogFormat("quad from leaderboard value:{0}", NumberFormatting.MegaFormat(quadFromLeaderboard));
    }

    private void DoubleToQuadFormattingTest()
    {
        // 1.79769313486231E+308 is double.MaxValue
        Quadruple.Quad d = 1.7976931348623158E+304d;
        // Starting near 1.8E+304, the 23rd multiplication by 1.5 carries the value past
        // double.MaxValue, since 1.5^23 is about 11223.
        for (int i = 0; i < 100; i++)
        {
            UnityEngine.Debug.Log(d);
            string s = NumberFormatting.MegaFormat(d);
            if (s == "Zounds!")
            {
                UnityEngine.Debug.Log("yurp");
            }
            UnityEngine.Debug.Log(NumberFormatting.MegaFormat(d));
            d *= 1.5;
        }
        UnityEngine.Debug.Log("finished at " + d);
    }

    private void CompareQuadPowVsMathPowTest()
    {
        var stopwatch = new Stopwatch();
        UnityEngine.Debug.Log("Iterations: " + Iterations);

        stopwatch.Start();
        for (int i = 0; i < Iterations; i++)
        {
            Quadruple.Quad quadPow = Quadruple.Quad.Pow(DoubleValue, Exponent);
        }

        // Elapsed is read while the watch still runs, and Reset then zeroes it so the Math.Pow
        // loop is timed from zero.
        UnityEngine.Debug.Log("Quad.Pow elapsed:" + stopwatch.Elapsed);
        stopwatch.Stop();
        stopwatch.Reset();

        stopwatch.Start();

        for (int i = 0; i < Iterations; i++)
        {
            System.Math.Pow(DoubleValue, Exponent);
        }
        UnityEngine.Debug.Log("Math.Pow elapsed:" + stopwatch.Elapsed);
    }

    private void NumberFormatTest()
    {
        print(NumberFormatting.MegaFormat(8999.4d));
        print(NumberFormatting.MegaFormat(8999.7d));
        print(NumberFormatting.MegaFormat(9000d, allowDecimals: false));
    }

    private void PowerTest()
    {
        parsedQuad = Quadruple.Quad.Parse(QuadToParse);
        print("Quad.Pow result: " + Quadruple.Quad.Pow(parsedQuad, Exponent));
        // Quad.Pow uses the parsed QuadToParse but Math.Pow uses DoubleValue, so the two lines
        // match only when both fields hold the same number.
        print("Math.Pow result: " + System.Math.Pow(DoubleValue, Exponent));
    }

    private void StatTest()
    {
        // Game data is loaded before the GameState is built. The stat is logged after it is set to
        // 3, after it is adjusted by 2, and after each call to UpdateMaxStatValue, with 1 and then
        // 10.
        GameData.LoadData();
        var gameState = new GameState();
        gameState.SetPlayerStatToValue(PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST, 3);
        UnityEngine.Debug.Log(gameState.PlayerStats[(int)PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST].ToString());

        gameState.AdjustPlayerStat(PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST, 2);
        UnityEngine.Debug.Log(gameState.PlayerStats[(int)PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST].ToString());
        
        gameState.UpdateMaxStatValue(PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST, 1);

        UnityEngine.Debug.Log(gameState.PlayerStats[(int)PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST].ToString());
        gameState.UpdateMaxStatValue(PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST, 10);
        UnityEngine.Debug.Log(gameState.PlayerStats[(int)PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST].ToString());
    }
}
