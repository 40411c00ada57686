/*
 * Tracks which of a fixed number of ordered steps have finished. SomeFinished marks one index, and
 * AllFinished reports whether all are marked, clearing them by default when they are.
 */
using UnityEngine;

public class MarksResult
{

    public bool[] marksResults;

    public MarksResult(int length)
    {
        marksResults = new bool[length];
        for (int i = 0; i < length; i++)
        {
            marksResults[i] = false;
        }
    }


    /// <summary>
    /// pOrder must lie in 0..length-1, or the array access throws.
    /// </summary>
    public void SomeFinished(int pOrder)
    {
        marksResults[pOrder] = true;
    }

    public bool AllFinished(bool pReset = true)
    {
        string tIndexes = string.Empty;
        for (int i = 0; i < marksResults.Length; i++)
        {
            tIndexes += marksResults[i] + " , ";
            // Returns at the first unfinished entry, so logging and reset happen only when all are
            // true. A zero-length array returns true at once.
            if (!marksResults[i])
            {
                return false;
            }
        }

        Debug.LogWarning(tIndexes);
        if (pReset)
        {
            AllReset();
        }
        return true;
    }

    public void AllReset()
    {
        for (int i = 0; i < marksResults.Length; i++)
        {
            marksResults[i] = false;
        }
    }

}
