/*
 * A generic singleton component that turns a list of Unity assets into a case-insensitive lookup
 * from name to data, with each concrete subclass supplying NameFor and ExtractFrom. Awake keeps
 * the first instance of each closed generic type, marks it to survive scene loads, and calls
 * LoadData once. LoadData skips null sources and logs duplicate names, keeping the first. Get then
 * returns default(TData) for any name that is not present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fenrirex
{
    public abstract class Bank<TData, TSource, TClass> : GenericBank 
        where TSource : UnityEngine.Object 
        where TClass : Bank<TData, TSource, TClass>
    {
        #region Static
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each subclass has its
        /// own instance.
        /// </summary>
        public static TClass instance;
        #endregion

        #region Public Fields
        public List<TSource> sources;
        #endregion

        #region Local Fields
        protected Dictionary<string, TData> data;
        #endregion

        protected virtual void Awake()
        {
            if (Bank<TData, TSource, TClass>.instance != null)
            {
                // A later copy removes its whole GameObject, so only the first bank of this type
                // stays.
                if (Bank<TData, TSource, TClass>.instance != this)
                {
                    Destroy(this.gameObject);
                }
            }
            else
            {
                Bank<TData, TSource, TClass>.instance = (TClass)this;
                // When the bank sits under a parent, the parent is marked so that the bank
                // survives along with it.
                if (this.transform.parent == null)
                {
                    DontDestroyOnLoad(this.gameObject);
                }
                else
                {
                    DontDestroyOnLoad(this.transform.parent.gameObject);
                }

                if (this.data == null)
                {
                    this.LoadData();
                    // An override of LoadData must assign data, or this Count check throws.
                    if (this.data.Count == 0)
                    {
                        Logger.LogWarning(this.DataName + " - No " + this.DataName + " found... :(", "#ff5000ff");
                    }
                }
            }
        }

        protected virtual void LoadData()
        {
            // Keys ignore case, so "Sword" and "sword" count as the same duplicate.
            this.data = new Dictionary<string, TData>(System.StringComparer.InvariantCultureIgnoreCase);
            foreach (TSource source in this.sources.Where(s => s != null))
            {
                string sourceName = this.NameFor(source);
                if (this.data.ContainsKey(sourceName))
                {
                    Logger.LogError(this.DataName + " - Bank already contains key " + sourceName, "red");
                }
                else
                {
                    this.data.Add(sourceName, this.ExtractFrom(source));
                }
            }
        }

        /// <summary>
        /// This needs LoadData to have run, since data is null before Awake.
        /// </summary>
        protected TData Get(string name)
        {
            TData data = default(TData);
            this.data.TryGetValue(name, out data);
            return data;
        }

        protected abstract string NameFor(TSource source);

        protected abstract TData ExtractFrom(TSource source);

        #region GenericBank Implementation
        public override System.Type SourceType
        {
            get
            {
                return typeof(TSource);
            }
        }

        public override string DataName
        {
            get
            {
                return this.dataName.ToUpper();
            }
        }

        public override int DataCount
        {
            get
            {
                // This counts null and duplicate sources too, so it can exceed the number of
                // loaded entries.
                return (this.sources != null) ? this.sources.Count : 0;
            }
        }
        #endregion
    }
}
