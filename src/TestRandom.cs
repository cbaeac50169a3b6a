/*
 * Checks whether FastRandom gives the same sequence as a server-side generator. It picks a seed,
 * asks a local server to generate count values with the same settings and writes its own count
 * values to out.txt. It then compares two output files line by line. type chooses which method is
 * sampled.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class TestRandom : MonoBehaviour 
{
	public int type = 0;
	int seed;
	public int count = 1000000;
	/// <summary>
	/// bound0 and bound1 are -2^30 and 2^30 - 1, the limits passed to the bounded NextInt calls.
	/// </summary>
	int bound0 = -1073741824;
	int bound1 = 1073741823;
	
	// Use this for initialization
	void Start ()
	{
		TestCrossPlatform();
	}
	
	void TestSpeed()
	{
		IRandom random;
		// Pass 0 times MersenneTwister; passes 1 to 3 time FastRandom.
		for(int i = 0; i < 4; ++i) {
			if(i == 0) { random =new MersenneTwister(); }
			else { random = new FastRandom(); }
			
			int trial = 100000000;
			var t = new ForEachTest.HighResolutionTimer();
			t.Start();
			Debug.Log(string.Format("{0} {1} times",random, trial));
			for(int j = 0; j < trial; ++j) {
				if(j == 0) { random.NextInt(); }
				else if(j == 1) { random.NextFloat(); }
			}
			t.Stop();
			Debug.Log(string.Format("timer {0}",t));
		}
	}

	void TestCrossPlatform()
	{
		FastRandom fastRandom = new FastRandom();
		
		seed = fastRandom.NextInt();
		
		string param = string.Format( "seed={0}&type={1}&count={2}&bound0={3}&bound1={4}", seed, type, count, bound0, bound1);      
		Debug.Log(param);
		// Creating the WWW starts the request, so the server works while Run writes the local
		// file.
		WWW www = new WWW( string.Format("http://127.0.0.1:8080/carddefense-aws/random?" + param, seed, count) );
		StartCoroutine(Run(www));
	}
	
	IEnumerator Run(WWW www)
	{
		Stopwatch watch = new Stopwatch();
		watch.Start();
		
		// Seeded with the same seed sent to the server, so both sides should produce the same
		// sequence.
		IRandom random = new FastRandom( seed );
		using (StreamWriter file = new StreamWriter("out.txt")) 
		{
			for(int i = 0; i < count; ++i) 
			{
				switch(type)
				{
					case 0:
						file.Write("{0}\n", random.NextInt());
						break;
						
					case 1:
						file.Write("{0}\n", random.NextInt(bound1));
						break;
						
					case 2:
						file.Write("{0}\n", random.NextInt(bound0, bound1));
						break;
						
					case 3:
						double r64 = random.NextDouble();
						// The raw bit pattern is written in hex, so the comparison is exact and
						// does not depend on decimal formatting.
						long dl = BitConverter.ToInt64(BitConverter.GetBytes(r64), 0);			
						file.Write("{0}\n", dl.ToString("x"));
						break;
						
					case 4:
						float r32 = random.NextFloat();
						long fl = BitConverter.ToInt32(BitConverter.GetBytes(r32), 0);			
						file.Write("{0}\n", fl.ToString("x"));
						break;
				}
			}
		}
		
		watch.Stop();
		
		Debug.Log(string.Format("Output {0} lines. Elapsed {1}", count, watch.ElapsedMilliseconds));
		// Waits for the request only after the local file is complete; Compare runs whether or not
		// the server reported an error.
		yield return www;
		
		if (www.error == null)
		{
			Debug.Log("Server text: "+www.text);
		}
		else
		{
			Debug.Log("Server error: "+www.error);
		}
		
		Compare();
	}
	
	void Compare()
	{
		int total = 0;
		using (StreamReader readerC = new StreamReader(@"d:/dev/CardDefense/Unity/out.txt")) 
		using (StreamReader readerJava = new StreamReader(@"d:/eclipse-jee-luna-SR2-win32-x86_64/out.txt"))
		{
			string line, lineC;
			// Stops at the end of the first file or at its first empty line; total counts the
			// lines compared, and the loop breaks at the first mismatch after logging both values.
			while ((line = readerC.ReadLine()) != null && !string.IsNullOrEmpty(line))
			{
				{
					lineC = readerJava.ReadLine();
					++total;
					if(string.Compare(line, lineC) != 0)
					{
						Debug.Log(string.Format("{0}: {1} != {2}", total, line, lineC));
						break;
					}
				}
			}
		}
		Debug.Log(string.Format("Comparing {0} line(s) completed", total));
	}
}
