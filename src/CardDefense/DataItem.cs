/*
 * Base for every table row: an integer id, header and data string arrays, shallow cloning, and a
 * helper that fetches a Unity asset into a field in two stages.
 */
using System;
using UnityEngine;

namespace CardDefense
{
	public class DataItem : ICloneable
	{  
	    public string[] header;
	    public string[] data;

	    public int id;
	    

	    public override string ToString()
	    {
	        return string.Format("{0}({1})", GetType().Name, this.id);
	    }

	    /// <summary>
	    /// MemberwiseClone copies fields shallowly, so reference-type fields such as lists and
	    /// dictionaries are shared between original and copy.
	    /// </summary>
	    public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        public virtual T Clone<T>()
        {
            return (T)this.Clone();
        }

        /// <summary>
        /// Does nothing for a blank path or an already filled field. Stage 0 only asks FileLoader
        /// whether the path is available from cache and logs a miss; any other stage loads the
        /// asset and stores it.
        /// </summary>
        public void Load<T>(int iStage, string strField, ref T pRes, string strResPath)
	        where T : UnityEngine.Object
	    {
	        if (Utils.IsBlank(strResPath)) return;
	        if (pRes != null) return;
	        if (MonoSingleton<Logger>.Instance.debugLoading)
	        {
	            UnityEngine.Debug.Log(string.Format("Load {0} {1} {2}", iStage, strField, strResPath));
	        }

	        if (iStage == 0)
	        {
	            if(!FileLoader.CheckAndRequest(strResPath, LoadType.FromCache))
	            {
	                Debug.LogError(string.Format("{0}: Miss {1} '{2}'", this, strField, strResPath));
                }
	        }
	        else
	        {
	            T pData = FileLoader.Load<T>(strResPath);
	            if (pData == null) return;

	            // An exact type test: a subclass of T is rejected, and only Texture results pass
	            // regardless of T.
	            if (pData.GetType() != typeof(T)
	                && !(pData is Texture))
	            {
	                Debug.LogError(string.Format("{0}: Can't load {1} '{2}' because of invalid type '{3}' (should be {4}).", 
	                    this, 
	                    strField, 
	                    strResPath, 
	                    pData.GetType(), 
	                    typeof(T)));  
	                return;
	            }
	            pRes = pData;
	        }
	    }
	}

}
