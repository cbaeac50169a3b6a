/*
 * Times 100,000,000 calls to an empty method that takes a Vector3, first by value and then by ref,
 * and logs each duration.
 */
using UnityEngine;

public class TestVector3 : MonoBehaviour 
{
	private const int NUM_ITEMS = 100000000;
		
    private delegate void TestMethod();
	
	void Start () 
    {
        Debug.Log(string.Empty);
        RunTest("TestPassByValue...", TestPassByValue);
        RunTest("TestPassByReference...", TestPassByReference);
	}

    /// <summary>
    /// The timer brackets only the delegate call; the blank log line separates the two results.
    /// </summary>
    private void RunTest(string header, TestMethod testMethod)
    {
        var t = new ForEachTest.HighResolutionTimer();
        Debug.Log(header);
        t.Start();
        testMethod();
        t.Stop();
        Debug.Log(string.Format("Executed in {0}.", t));
        Debug.Log(string.Empty);
    }

    private void TestPassByValue()
    {
        var source = Vector3.one;
        for (int i = 0; i < NUM_ITEMS; i++)
        {
            Func(source);
        }
    }

    private void Func(Vector3 vPos)
    {
    }

    private void TestPassByReference()
    {
        var source = Vector3.one;
        for (int i = 0; i < NUM_ITEMS; i++)
        {
            Func(ref source);
        }
    }

    private void Func(ref Vector3 vPos)
    {
    }
}
