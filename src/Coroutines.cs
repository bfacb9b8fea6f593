using System.Collections;
using UnityEngine;

/// <summary>
/// Pairs a running coroutine with the behaviour that owns it, because StopCoroutine must be called
/// on that same owner.
/// </summary>
public struct CoroutineStruct
{
    public Coroutine coroutine;
    public MonoBehaviour coroutineHolder;

    public CoroutineStruct(Coroutine coroutine, MonoBehaviour coroutineHolder)
    {
        this.coroutine = coroutine;
        this.coroutineHolder = coroutineHolder;
    }

    /// <summary>
    /// Counts as complete once the holder has been destroyed. DestroyWhenComplete destroys it right
    /// after the work ends.
    /// </summary>
    public bool DidComplete()
    {
        if (this.coroutineHolder == null)
        {
            return true;
        }
        return this.coroutineHolder.gameObject == null;
    }
}

/// <summary>
/// Runs a coroutine from code that has no MonoBehaviour. Each call creates its own host object,
/// which survives scene loads.
/// </summary>
public class Coroutiner
{
    public static CoroutineStruct StartCoroutine(IEnumerator iterationResult)
    {
        var coroutinerInstanceContainer = new GameObject("Coroutiner");
        var coroutinerInstance = coroutinerInstanceContainer.AddComponent(typeof(CoroutinerInstance)) as CoroutinerInstance;
        return new CoroutineStruct(coroutinerInstance.ProcessWork(iterationResult), coroutinerInstance);
    }

    /// <summary>
    /// Stops the work with the wrapper that waits on it: the holder runs nothing else.
    /// </summary>
    public static void StopCoroutine(CoroutineStruct coroutineStruct)
    {
        coroutineStruct.coroutineHolder.StopAllCoroutines();
        Object.Destroy(coroutineStruct.coroutineHolder.gameObject);
    }
}

public class CoroutinerInstance : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public Coroutine ProcessWork(IEnumerator iterationResult)
    {
        return StartCoroutine(DestroyWhenComplete(iterationResult));
    }

    /// <summary>
    /// Destroys the host after the wrapped work finishes; Coroutiner.StopCoroutine destroys it when
    /// the work is stopped early.
    /// </summary>
    public IEnumerator DestroyWhenComplete(IEnumerator iterationResult)
    {
        yield return StartCoroutine(iterationResult);
        Destroy(gameObject);
    }
}
