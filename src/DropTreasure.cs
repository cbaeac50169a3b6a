/*
 * Rolls drop-table rows of five entries with a FastRandom. GetDropItem picks exactly one entry by
 * weight; DropLevel can restrict it to the trailing entries, and bonus arrays can add to the
 * weights. GetDropItems rolls every entry independently against a chance out of 100. Both look the
 * rolled id up in ItemTable and, unless its cardType is 30 or all_ItemData is set, hand back the
 * CardTable row it references. The seed overloads build a new FastRandom from seed, while the
 * FastRandom overloads continue the caller's generator.
 */
using System;
using System.Collections.Generic;

using AlbeRex.Extensions;

using UnityEngine;

using CardDefense;

public class DropTreasure
{
    public static long DropSeed = 0;

    /// <summary>
    /// Weighted pick over cumulative sums: rand is drawn with Next(1, MaxCount + 1) and the first
    /// index whose running total reaches it wins. With weights {50,30,20} and rand 60, 50 &lt; 60
    /// but 80 &gt;= 60, so item[1] is returned.
    /// </summary>
    public static int GetChance(FastRandom rnd, int[] item, int[] probability, int MaxCount = 100 )
    {
        int rand = rnd.Next( 1, MaxCount + 1 );
        int percent = 0;
        int count = 0;
        foreach( int chance in probability )
        {
            percent += chance;
            if( percent >= rand ) return item[ count ];
            count++;
        }
        // Reached when the weights sum to less than rand, e.g. weights {30,20} with rand 70.
        return -1;
    }

    /// <summary>
    /// Each slot is an independent trial that drops when rand &lt;= chance, so a chance of 30 on
    /// the 1–100 scale drops on 30 values of rand. Several slots can drop in one call.
    /// </summary>
    public static List<DropInfo> GetChances(FastRandom rnd, List<int> list, int[] item, int[] probability, int[] itemCounts, int MaxCount = 100, bool all_ItemData = false, Action<int> call = null )
    {
        int count = 0;
        List<DropInfo> retVal = new List<DropInfo>();
        foreach( int chance in probability )
        {
            // The draw happens before the zero checks, so the generator advances once per slot
            // even for empty slots. This keeps later slots' draws independent of which slots are
            // empty.
            int rand = rnd.Next( 1, MaxCount + 1 );
            if( item[ count ] != 0 )
            {
                if( chance != 0 )
                {
                    if( rand <= chance )
                    {
                        DropInfo Drop = new DropInfo();
                        Drop.itemId = item[ count ];
                        // A missing counts array or a zero quantity means one item.
                        if(itemCounts != null && itemCounts[count] != 0 )
                        {
                            Drop.count = itemCounts[ count ];

                        }
                        else
                        {
                            Drop.count = 1;
                        }
                        ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(item[count]);
                        if( itemData == null )
                        {
                            Debug.LogError( "ItemTable.Item is null. Id : " + item[ count ] );
                            // Returning null discards the drops gathered so far, but ids already
                            // added to list and callbacks already invoked stay done.
                            return null;
                        }
                        if( itemData.cardType != 30 && !all_ItemData )
                        {
                            CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(itemData.cardId);
                            Drop.item = cardItem;
                        }
                        else
                        {
                            Drop.item = itemData;
                        }
                        if( list != null )
                        {
                            list.Add( item[ count ] );
                        }
                        retVal.Add( Drop );

                        if( call != null )
                        {
                            // The callback receives the slot index, not the item id.
                            call( count );
                        }
                    }
                }
            }
            count++;
        }

        return retVal;
    }

    /// <summary>
    /// Selects trailing entries of a row: Low uses entries 4–5, Mid1 3–5, Mid2 2–5 and High all
    /// five.
    /// </summary>
    public enum DropLevel
    {
        Low,
        Mid1,
        Mid2,
        High
    }

    /// <summary>
    /// item holds a CardTable.Item for card drops, otherwise the ItemTable.Item; itemId is always
    /// the ItemTable id.
    /// </summary>
    public class DropInfo
    {
        public int itemId;
        public DataItem item;
        public int count;
    }

    public static DropInfo GetDropItem(long seed, int dropId, DropLevel dl = DropLevel.High, bool all_ItemData = false, FastRandom rnd = null, int[] dropPlus1 = null, int[] dropPlus2 = null)
    {
    
        DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(dropId);
        if( drop == null )
        {
            Debug.LogError( "DropTable.Item is null. Id : " + dropId );
            return null;
        }

        return GetDropItem(seed, drop, dl, all_ItemData, rnd, dropPlus1, dropPlus2);
    }

    /// <summary>
    /// The bonus arrays are added element-wise to all five weights before the level slice, so each
    /// needs at least five elements.
    /// </summary>
    public static DropInfo GetDropItem(long seed, DropTable.Item drop, DropLevel dl = DropLevel.High, bool all_ItemData = false, FastRandom random = null, int[] dropPlus1 = null, int[] dropPlus2 = null)
    {
        int[] item = { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id, drop.item5Id };
        int[] probability = { drop.item1Percentage, drop.item2Percentage, drop.item3Percentage, drop.item4Percentage, drop.item5Percentage };
        int[] itemCounts = { drop.item1Quantity, drop.item2Quantity, drop.item3Quantity, drop.item4Quantity, drop.item5Quantity };

        if( dropPlus1 != null )
        {
            for( int i = 0; i < 5; i++ )
            {
                probability[ i ] += dropPlus1[ i ];
            }
        }

        if( dropPlus2 != null )
        {
            for( int i = 0; i < 5; i++ )
            {
                probability[ i ] += dropPlus2[ i ];
            }
        }

        Array dropTarget = null;
        Array dropProbability = null;

        if( dl == DropLevel.Low )
        {
            dropTarget = Array.CreateInstance( drop.item1Id.GetType(), 2 );
            dropProbability = Array.CreateInstance( drop.item1Percentage.GetType(), 2 );
            Array.Copy( item, 3, dropTarget, 0, 2 );
            Array.Copy( probability, 3, dropProbability, 0, 2 );
        }
        else if( dl == DropLevel.Mid1 )
        {
            dropTarget = Array.CreateInstance( drop.item1Id.GetType(), 3 );
            dropProbability = Array.CreateInstance( drop.item1Percentage.GetType(), 3 );
            Array.Copy( item, 2, dropTarget, 0, 3 );
            Array.Copy( probability, 2, dropProbability, 0, 3 );
        }
        else if( dl == DropLevel.Mid2 )
        {
            dropTarget = Array.CreateInstance( drop.item1Id.GetType(), 4 );
            dropProbability = Array.CreateInstance( drop.item1Percentage.GetType(), 4 );
            Array.Copy( item, 1, dropTarget, 0, 4 );
            Array.Copy( probability, 1, dropProbability, 0, 4 );
        }
        else
        {
            dropTarget = Array.CreateInstance( drop.item1Id.GetType(), item.GetLength( 0 ) );
            dropProbability = Array.CreateInstance( drop.item1Percentage.GetType(), probability.GetLength( 0 ) );
            item.CopyTo( dropTarget, 0 );
            probability.CopyTo( dropProbability, 0 );
        }

        // Max is the sum of the sliced weights and becomes GetChance's range, so the roll always
        // lands inside the slice while the weights are positive. For Mid1 with weights {20,10,5},
        // Max is 35; rand 25 passes 20 and reaches 30, which picks the fourth entry.
        int Max = 0;
        foreach( int chance in dropProbability )
        {
            Max += chance;
        }

        // When a generator is passed in, seed is ignored.
        FastRandom rnd = null;
        if( random != null )
        {
            rnd = random;
        }
        else
        {
            rnd = new FastRandom( seed );
        }
        int getId = GetChance(rnd, (int[])dropTarget, (int[])dropProbability, Max );

        CardDefense.ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(getId);
        if( itemData == null )
        {
            Debug.LogError( "ItemTable.Item is null. Id : " + getId );
            return null;
        }
        int count = 0;
        // Finds the slot of the rolled id in the full row to read its quantity. If an id appears
        // twice, the first slot's quantity is used.
        foreach( int id in item )
        {
            if( getId == id )
            {
                break;
            }
            count++;
        }
        if( itemCounts[ count ] == 0 )
        {
            itemCounts[ count ] = 1;
        }
        Debug.Log( "Item : " + getId + " , Count is " + itemCounts[ count ] );
        DropInfo retVal = new DropInfo();
        retVal.itemId = getId;

        // Card drops are always counted as one, whatever quantity the row gives.
        if( itemData.cardType != 30 && !all_ItemData )
        {
            CardDefense.CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(itemData.cardId);
            retVal.item = cardItem;
            retVal.count = 1;
            return retVal;
        }
        else
        {
            retVal.item = itemData;
            retVal.count = itemCounts[count];
        }
        return retVal;
    }

    public static List<DropInfo> GetDropItems(long seed, int dropId, List<int> list, bool all_ItemData = false, Action<int> call = null )
    {
        DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(dropId);
        if( drop == null )
        {
            Debug.LogError( "DropTable.Item is null. Id : " + dropId );
            return null;
        }

        return GetDropItems(seed, drop, list, all_ItemData, call);
    }

    public static List<DropInfo> GetDropItems(long seed, DropTable.Item drop, List<int> list, bool all_ItemData = false, Action<int> call = null)
    {
        int[] item = { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id, drop.item5Id };
        int[] probability = { drop.item1Percentage, drop.item2Percentage, drop.item3Percentage, drop.item4Percentage, drop.item5Percentage };
        int[] itemCounts = { drop.item1Quantity, drop.item2Quantity, drop.item3Quantity, drop.item4Quantity, drop.item5Quantity };

        FastRandom rnd = new FastRandom( seed );

        int Max = 0;
        foreach( int chance in probability )
        {
            Max += chance;
        }

        // Chances are on a fixed 1–100 scale, so each percentage is a probability out of 100
        // regardless of the row's total.
        return GetChances( rnd, list, item, probability, itemCounts, 100, all_ItemData, call );

    }

    public static List<DropInfo> GetDropItems( FastRandom rnd, int dropId, List<int> list, bool all_ItemData = false, Action<int> call = null )
    {
        DropTable.Item drop = DataTable<DropTable, DropTable.Item>.Instance.GetData(dropId);
        if( drop == null )
        {
            Debug.LogError( "DropTable.Item is null. Id : " + dropId );
            return null;
        }

        return GetDropItems(rnd, drop, list, all_ItemData, call);
    }

    /// <summary>
    /// Uses the caller's generator, so successive calls draw from one continuing sequence.
    /// </summary>
    public static List<DropInfo> GetDropItems( FastRandom rnd, DropTable.Item drop, List<int> list, bool all_ItemData = false, Action<int> call = null )
    {
        int[] item = { drop.item1Id, drop.item2Id, drop.item3Id, drop.item4Id, drop.item5Id };
        int[] probability = { drop.item1Percentage, drop.item2Percentage, drop.item3Percentage, drop.item4Percentage, drop.item5Percentage };
        int[] itemCounts = { drop.item1Quantity, drop.item2Quantity, drop.item3Quantity, drop.item4Quantity, drop.item5Quantity };
        int Max = 0;
        foreach( int chance in probability )
        {
            Max += chance;
        }
        return GetChances( rnd, list, item, probability, itemCounts, 100, all_ItemData, call );
    }
}
