/*
 * Reproducible pseudo-random numbers from a lazily created shared instance. Each draw advances a
 * linear congruential state and returns 15 bits, 0 to 32767. After Seed with the same value, the
 * sequence repeats exactly. The integer, float and bool overloads each consume draws from that one
 * sequence.
 */
using System;
using System.Linq;


public class GameEngineFixedRandom
{
    long holdrand;

    private static GameEngineFixedRandom instance = null;


    GameEngineFixedRandom()
    {
        holdrand = 0;
    }

    public static GameEngineFixedRandom Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameEngineFixedRandom();
            }
            return instance;
        }
    }

    /*
    * seeding method used by srand.
    */
    public void Seed(int Seed)
    {
        holdrand = Seed;
    }

    public int Random()
    {
        long results;

        // Starting from state 0, the step gives 2531011, and shifting right by 16 keeps 38.
        results = (holdrand = (holdrand) * 214013 + 2531011) >> 16 & 0x7fff;

        return (int) results;


    }


    public int Random(int from, int to)
    {
        // An empty or reversed range still consumes one draw, so the sequence stays aligned with
        // callers that used a valid range.
        if (to <= from)
        {
            Random ();
            return from;
        }
        // Both ends are included. Random(1, 6) returns 1 plus the draw modulo 6.
        return from + (Random () % (to - from + 1));
    }


    public float Random(float from, float to)
    {
        from  *= 10000;
        to  *= 10000;

        int span = (int)to - (int)from;
        // The bounds are scaled to four decimal places. The range (0, 1) becomes 0 to 10000, which
        // is under 32768, so the inclusive integer draw is used. A span of 100000 instead scales
        // the 15-bit draw by span/32767.
        int value = span < 32768 ? Random ((int)from, (int)to) : (int)from + (int)((long)Random () * span / 32767);

        return value * 0.0001f;
    }

    public bool RandomBool()
    {
        int value = Random ();
        // An odd draw gives true.
        return (value % 2) == 1;
    }

    public bool RandomBool(int chance)
    {
        // Draws from 0 to 99 inclusive; chance 30 is true for draws 0 to 29.
        int value = Random (0, 99);
        return (value < chance);
    }

}
