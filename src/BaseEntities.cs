/*
 * Gives access to data table singletons by type through reflection. Table<T> accepts only a type
 * whose name contains "Table" and whose base type's name contains "DataTable". It reads a static
 * IsAwake flag, runs a static Init when the table is not awake, and returns the static Instance
 * taken from the base type. Card, Clan and Village are shortcuts over Table<T>.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;
using Renmeto;
using CardDefense;

public class BaseEntities : ASingleton<BaseEntities>
{
    const string DATA_TABLE_INTERFACE = "DataTable";
    const string DATA_TABLE_IDENTIFY = "Table";

    public static TTable Table<TTable>() where TTable : class
    {
        string idenity = DATA_TABLE_IDENTIFY;
        string interfaceAssemblyName = DATA_TABLE_INTERFACE;

        string typeName = typeof(TTable).Name;
        Type typeOfTTable = typeof(TTable);
        Type baseType = typeOfTTable.BaseType;

        // Rejected types give null rather than an exception. Example: a type named exactly
        // "DataTable" fails this second check.
        if (baseType == null) return null;
        if (typeName == interfaceAssemblyName) return null;
        if (!typeName.Contains(idenity)) return null;
        if (!baseType.Name.Contains(interfaceAssemblyName)) return null;

        // The static IsAwake flag is looked up on the base type first, then on TTable itself.
        PropertyInfo isAwakeProp = baseType.GetProperty("IsAwake", BindingFlags.Public | BindingFlags.Static);
        if (isAwakeProp == null)
        {
            isAwakeProp = typeOfTTable.GetProperty("IsAwake", BindingFlags.Public | BindingFlags.Static);
            if (isAwakeProp == null)
            {
                Debug.LogError(string.Format("type {0} Property 'IsAwake' is null", typeOfTTable.Name));
            }
        }
        bool isAwake = (bool)isAwakeProp.GetValue(null, null);
        if (!isAwake)
        {
            MethodInfo init = baseType.GetMethod("Init", BindingFlags.Public | BindingFlags.Static);
            if (init == null)
            {
                init = typeOfTTable.GetMethod("Init", BindingFlags.Public | BindingFlags.Static);
                if (init == null)
                {
                    Debug.LogError(string.Format("type {0} method 'Init' is null", typeOfTTable.Name));
                }
            }
            // Init is static and takes no arguments. It runs lazily, the first time a table that
            // is not yet awake is requested.
            init.Invoke(null, null);
        }
        // Instance is read only from the base type, not from TTable.
        PropertyInfo instance = baseType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
        object instanceValue = instance.GetValue(null, null);
        return (TTable)instanceValue;
    }

    public CardTable Card { get { return Table<CardTable>(); } }
    public ClanTable Clan { get { return Table<ClanTable>(); } }
    public VillageTable Village { get { return Table<VillageTable>(); } }
}
