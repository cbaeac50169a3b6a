/*
 * A Path stores only two serialized indices. KeyValue and PathValue resolve them against the
 * PathDefined singleton's shared key and path lists, giving null when a list is missing or an
 * index is past its end. Reordering or removing list entries therefore changes what every Path
 * refers to.
 */
using UnityEngine;
using AlbeRex;

using System;
using System.Linq;

using Renmeto.UnityEngine;

public partial class PathDefined : AMonoSingleton< PathDefined >
{
	[Serializable]
	public class Path
	{
		[SerializeField][HideInInspector] private int _SpecifyKeyListIdx;
		[SerializeField][HideInInspector] private int _SpecifyPathListIdx;
		
		public string KeyValue { get { return (Instance.KeyValueCollection != null && SpecifyKeyListIdx < Instance.KeyValueCollection.Count) ? Instance.KeyValueCollection[ SpecifyKeyListIdx ] : null; } }
		public string PathValue { get { return (Instance.PathValueCollection != null && SpecifyPathListIdx < Instance.PathValueCollection.Count) ? Instance.PathValueCollection[ SpecifyPathListIdx ] : null; } }
		
		public int SpecifyKeyListIdx { get { return this._SpecifyKeyListIdx; } }
		public int SpecifyPathListIdx { get { return this._SpecifyPathListIdx; } }
	}
}
