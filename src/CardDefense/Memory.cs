/*
 * Collects Unity profiler memory counters as a baseline plus a running per-counter maximum and
 * logs them as aligned tables. It also keeps a lock-guarded pool of reusable MemoryStream objects
 * and reports object counts and managed heap size. BeginSample must run first, because it sets the
 * baseline that TakeSample raises maxima against and that the print methods subtract. The pool is
 * a list of blocks flagged active while lent out: GetStream lends or creates one, ReturnStream
 * flags a block idle again, and FreeUnusedStreams disposes and drops the idle ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using UnityEngine;
using System.IO;
using AlbeRex;

namespace CardDefense
{
public class Memory
{
    /// <summary>
    /// Baseline counters in a fixed order: mono heap, mono used, total allocated, total reserved,
    /// unused reserved; every five-element array here uses that order.
    /// </summary>
    private static long[] memBegin;
    /// <summary>
    /// Highest value of each counter seen since BeginSample.
    /// </summary>
    private static long[] memMax;

    /// <summary>
    /// Shared by all samples; Start after Stop resumes rather than resets, so the printed elapsed
    /// time accumulates across begin/end pairs.
    /// </summary>
    private static Stopwatch watch = new Stopwatch();
    
    static void DebugLogPointer(string msg, object obj)
    {
		// Logs the message, the object's hash code in hex, and the stack starting at this method's
		// caller.
		UnityEngine.Debug.LogWarning( string.Format("{0} Ptr {1:X}\n{2}", msg, obj.GetHashCode(), ExtractStackTrace(2)) );
    }

    private static MethodInfo extractFormattedStackTrace;
    /// <summary>
    /// skipFrames counts from this method, so the 2 passed by DebugLogPointer drops both it and
    /// this method; the reflected formatter is looked up once and cached.
    /// </summary>
    static string ExtractStackTrace(int skipFrames)
    {
        if (extractFormattedStackTrace == null)
        {
			extractFormattedStackTrace = typeof(UnityEngine.StackTraceUtility).GetMethod("ExtractFormattedStackTrace", BindingFlags.Static | BindingFlags.NonPublic );
        }

        StackTrace stackTrace = new StackTrace(skipFrames, true);
        string result = (string)extractFormattedStackTrace.Invoke( null, new object[] { stackTrace } );

        return result;
    }

    public static void BeginSample()
    {
        long[] mem = { Profiler.GetMonoHeapSize(),
						Profiler.GetMonoUsedSize(),
						Profiler.GetTotalAllocatedMemory(),
						Profiler.GetTotalReservedMemory(),
						Profiler.GetTotalUnusedReservedMemory() };
        memBegin = mem;
        // Cloned so that raising maxima never changes the baseline.
        memMax = (long[])memBegin.Clone();
        PrintInfo("begin", mem, null);
        watch.Start();
    }

    public static void TakeSample()
    {
        long[] mem = { Profiler.GetMonoHeapSize(),
						Profiler.GetMonoUsedSize(),
						Profiler.GetTotalAllocatedMemory(),
						Profiler.GetTotalReservedMemory(),
						Profiler.GetTotalUnusedReservedMemory() };
        // Needs BeginSample first, since both arrays are read here; each counter is compared on
        // its own, so the maxima can come from different samples.
        for (int i = 0; i < memBegin.Length; i++)
        {
            if (memMax[i] < mem[i]) memMax[i] = mem[i];
        }
    }

    public static void EndSample()
    {
        watch.Stop();
    }

    private static void PrintInfo(string title, long[] mem, long[] compareTo)
    {
        StringBuilder sb = new StringBuilder();
        // Cells are right-aligned to 24 characters, the first header cell holds the stopwatch
        // time, and n0 adds group separators.
        sb.AppendFormat("{0,24}{1,24}{2,24}{3,24}{4,24}{5,24}",
		                StringUtils.ToBetterString(watch.Elapsed), "MonoHeap", "MonoUsed", "TotalAllocated", "TotalReserved", "TotalUnusedReserved");
        sb.AppendFormat("\n{0,24}{1,24:n0}{2,24:n0}{3,24:n0}{4,24:n0}{5,24:n0}",
						title, mem[0], mem[1], mem[2], mem[3], mem[4]);
        // With a reference array, a row labelled with a trailing plus holds differences: 120,000
        // now against 100,000 at begin prints 20,000.
        if (compareTo != null)
        {
            sb.AppendFormat("\n{0,24}{1,24:n0}{2,24:n0}{3,24:n0}{4,24:n0}{5,24:n0}",
                            title + "+", mem[0]-compareTo[0], mem[1]-compareTo[1], mem[2]-compareTo[2], mem[3]-compareTo[3], mem[4]-compareTo[4]);
        };
		UnityEngine.Debug.LogWarning( sb );
    }

    public static void PrintCurrentInfo()
    {
        long[] mem = { Profiler.GetMonoHeapSize(),
                       Profiler.GetMonoUsedSize(),
                       Profiler.GetTotalAllocatedMemory(),
                       Profiler.GetTotalReservedMemory(),
                       Profiler.GetTotalUnusedReservedMemory() };
        // Before any BeginSample the baseline is null, so no difference row is logged.
        PrintInfo("current", mem, memBegin);
    }

    public static void PrintMaxInfo()
    {
        PrintInfo("max", memMax, memBegin);
    }

    private class Block
    {
        public bool active;
        public MemoryStream stream;
    }

    private static List<Block> memoryBlocks = new List<Block>();

    /// <summary>
    /// Takes the first idle block whose stream is still readable, skipping disposed ones, and grows
    /// it to at least capacity; otherwise it appends a new block. The stream is returned marked
    /// active.
    /// </summary>
    public static MemoryStream GetStream(int capacity = 0)
    { 
        // The list lock serializes pool access across threads in all three pool methods.
        lock (memoryBlocks)
        {
            for (int i = 0; i < memoryBlocks.Count; i++)
            {
                Block block = memoryBlocks[i];
                if (!block.active)
                {
                    if (!block.stream.CanRead) continue;
                    block.active = true;
                    MemoryStream ms = block.stream;
                    if (ms.Capacity < capacity)
                    {
						UnityEngine.Debug.LogWarning( string.Format("Memory {0}/{1} increased (capacity {2} -> {3})", i, memoryBlocks.Count, ms.Capacity, capacity) );
                        ms.Capacity = capacity;
                    }
                    // Clears earlier contents; MemoryStream also moves the position back to zero
                    // when it lies past the new length.
                    block.stream.SetLength(0);
                    return block.stream;
                }
            }
			UnityEngine.Debug.LogWarning( string.Format("Memory {0} created (capacity {1})", memoryBlocks.Count, capacity) );
            Block block2 = new Block { active = true, stream = new MemoryStream(capacity) };
            memoryBlocks.Add(block2);
            return block2.stream;
        }
    }

    public static void ReturnStream(MemoryStream stream)
    {
        lock (memoryBlocks)
        {
            for (int i = 0; i < memoryBlocks.Count; i++)
            {
                Block block = memoryBlocks[i];
                if (object.ReferenceEquals(block.stream, stream) )
                {
                    // The block is flagged idle before the readability check, so a disposed stream
                    // stays idle and GetStream skips it from then on.
                    block.active = false;
                    if (!block.stream.CanRead)
                        throw new Exception( string.Format("Memory.ReturnStream {0}/{1} !CanRead", i, memoryBlocks.Count) );
                    return;
                }
            }
            throw new Exception(string.Format( "Invalid Memory.Stream: {0} {1}", stream.CanRead, stream.CanRead ? stream.Capacity.ToString() : string.Empty) );
        }
    }

    public static void FreeUnusedStreams()
    {
        lock (memoryBlocks)
        {
            // Walks backwards so that RemoveAt does not shift blocks not yet visited; active
            // blocks are kept.
            for (int i = memoryBlocks.Count - 1; i >= 0; i--)
            {
                Block block = memoryBlocks[i];
                if (block.active) continue;
                if (block.stream.CanRead)
                    block.stream.Dispose();
                block.stream = null;
				UnityEngine.Debug.LogWarning( string.Format("Memory {0}/{1} freed", i, memoryBlocks.Count) );
                memoryBlocks.RemoveAt(i);
            }
        }
    }

    
    public static string GetObjectsInfo()
    {
        StringBuilder sb = new StringBuilder();
        // FindObjectsOfTypeAll also counts loaded assets and inactive objects.
        sb.AppendLine("All " + Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length);
        sb.AppendLine("Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
        sb.AppendLine("AudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
        sb.AppendLine("Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
        sb.AppendLine("Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
        sb.AppendLine("GameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
        sb.AppendLine("Components " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);
        return sb.ToString();
    }

    public static string GetTotalInfo()
    {
        long allocatedMemory = GC.GetTotalMemory(false);
        // Shifting by 10 gives KiB and multiplying by 0.001 gives thousands of KiB: 5,242,880
        // bytes becomes 5120, then 5.12. Passing false reads the size without forcing a
        // collection.
        float bytesToMB = (allocatedMemory >> 10) * 0.001f;
        return "Total Memory " + bytesToMB + " mb";
    }
   
}
}
