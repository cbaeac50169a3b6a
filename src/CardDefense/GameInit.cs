using System;
using System.Reflection;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// Start of the game data, once the tables can be read (PanelLogin, after the download).
    /// </summary>
    public static class GameInit
    {
        private static readonly Type dataTableType = typeof(DataTable<,>);

        /// <summary>
        /// Initialises every data table of this assembly: each class X : DataTable&lt;X, X.Item&gt;
        /// is built anew through DataTable.Init, its constructor loading its files.
        /// </summary>
        public static void InitTables()
        {
            int count = 0;
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition)
                    continue;

                Type tableType = FindDataTable(t);
                // Only the table class named as TIns, so each table is built once.
                if (tableType == null || tableType.GetGenericArguments()[0] != t)
                    continue;

                MethodInfo init = tableType.GetMethod("Init", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                try
                {
                    init.Invoke(null, null);
                    count++;
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(string.Format("GameInit::InitTables - {0}: {1}", t.Name, e.InnerException));
                }
            }
            Debug.Log(string.Format("GameInit::InitTables - {0} tables.", count));
        }

        private static Type FindDataTable(Type t)
        {
            for (Type bt = t.BaseType; bt != null; bt = bt.BaseType)
            {
                if (bt.IsGenericType && bt.GetGenericTypeDefinition() == dataTableType)
                    return bt;
            }
            return null;
        }
    }
}
