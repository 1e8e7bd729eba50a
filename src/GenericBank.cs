/*
 * Abstract base component for a data bank, with inspector fields for name, asset folder and
 * excluded paths, and a type and count supplied by subclasses.
 */
using System;
using UnityEngine;

namespace Fenrirex{
    public abstract class GenericBank : MonoBehaviour{
		public string dataName = string.Empty;
		[Tooltip("Where to load in Assets/?")]
		public string assetPath = string.Empty;
		public string[] excludedPaths;
		
		public abstract Type SourceType {get;} 
		public abstract string DataName {get;} 
		public abstract int DataCount {get;}
	}
}
