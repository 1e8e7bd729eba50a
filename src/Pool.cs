using System.Collections.Generic;

/// <summary>
/// A pool of reusable objects. Get hands out a free object (Assign prepares it), Recycle gives it
/// back, DestroyPool deletes them all. Subclasses create, prepare and delete the objects.
/// </summary>
public abstract class Pool<T>
{
    /// <summary>
    /// Objects handed out and not yet recycled.
    /// </summary>
    protected List<T> busySlots = new List<T>();

    /// <summary>
    /// Objects ready to be handed out.
    /// </summary>
    protected List<T> freeSlots = new List<T>();

    /// <summary>
    /// When every object is busy: true creates one more, false takes back the oldest busy object
    /// once the pool holds capacity objects.
    /// </summary>
    protected bool autoAdjust;

    /// <summary>
    /// True creates the capacity objects in Initialize; false creates them when first needed.
    /// </summary>
    protected bool objectWarmup = true;

    protected int capacity;

    protected Pool(int capacity)
    {
        this.capacity = capacity;
    }

    public abstract string Name { get; }

    protected abstract T Create();

    /// <summary>
    /// Prepares an object that is being handed out.
    /// </summary>
    public abstract void Assign(T item);

    public abstract void Delete(T item);

    public void Initialize()
    {
        if (!objectWarmup)
            return;

        while (busySlots.Count + freeSlots.Count < capacity)
        {
            freeSlots.Add(Create());
        }
    }

    /// <summary>
    /// Never null: a new object is created, or the oldest busy one is taken back, when none is
    /// free.
    /// </summary>
    public T Get()
    {
        if (freeSlots.Count == 0)
        {
            if (autoAdjust || busySlots.Count < capacity || busySlots.Count == 0)
                freeSlots.Add(Create());
            else
                Recycle(busySlots[0]);
        }

        T item = freeSlots[0];
        Assign(item);
        // Assign may do this bookkeeping itself.
        freeSlots.Remove(item);
        if (!busySlots.Contains(item))
            busySlots.Add(item);
        return item;
    }

    public virtual void Recycle(T item)
    {
        busySlots.Remove(item);
        if (!freeSlots.Contains(item))
            freeSlots.Add(item);
    }

    /// <summary>
    /// Deletes every object, busy or free, and empties the pool.
    /// </summary>
    public void DestroyPool()
    {
        foreach (var item in busySlots)
            Delete(item);
        foreach (var item in freeSlots)
            Delete(item);
        busySlots.Clear();
        freeSlots.Clear();
    }
}
